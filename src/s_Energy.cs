using UnityEngine;
using System;
using System.Collections;

public class s_Energy : MonoBehaviour
{

    public static float initialtimer;
    int TimeValue = 1;
	
	public static float StartTime;
    public static string txtDisplayTime = string.Empty;

    //EnergyButton
    public  TextMesh txtEnergyButton;	

    // Set once Start has read the energy and the refill interval; the resume call the engine makes at
    // start-up, before Start, is left to Start.
    bool isStarted;
	
	void Start()
	{
        Constants.energy = PlayerPrefs.GetInt("energy", Constants.FULL_ENERGY);
        if(Constants.energy < 0 )
        {
            Constants.energy =  0;
        }
        // Refill interval in seconds, e.g. 5 minutes gives 300.
        initialtimer = 60 * Constants.ENERGY_REFILL_TIMER_MINS;
		
		ReadLocalTime();
		isStarted = true;
	}
	
	/// <summary>
	/// The stored value is the binary form of the local time; the addition moves it forward to now,
	/// so this saves the current time.
	/// </summary>
	void SaveCurrentTime()
	{
		 // try and get the timestamp from PlayerPrefs string 
        long lastTimeStamp =  long.Parse(PlayerPrefs.GetString("LocalTime","0")); 
        // convert it into a DateTime from its binary value 
        DateTime oldDate = DateTime.FromBinary(lastTimeStamp); 
        // Use DateTime method to get total seconds between 
         oldDate = oldDate.AddSeconds((DateTime.Now - oldDate).TotalSeconds);
		
		PlayerPrefs.SetString("LocalTime",oldDate.ToBinary().ToString());
	}
	
	/// <summary>
	/// Credits energy for time passed since the saved stamp and sets the countdown. A zero stamp
	/// means none was saved, so one is written first.
	/// </summary>
	void ReadLocalTime()
	{
	
		
		if ( Constants.energy < Constants.FULL_ENERGY )
		{
            if(PlayerPrefs.GetString("LocalTime","0")=="0")
			{
				SaveCurrentTime();
				
			}			
		
			// try and get the timestamp from PlayerPrefs string 
			DateTime lTime;
			
	        {	
				long lastTimeStamp  =   long.Parse(PlayerPrefs.GetString("LocalTime","0")); 
		        // convert it into a DateTime from its binary value 
		        lTime = DateTime.FromBinary(lastTimeStamp); 
		        
				TimeSpan deltaTime = DateTime.Now.Subtract( lTime );
		        
		        if (deltaTime.TotalSeconds > initialtimer)
				{
					
		            // Whole intervals elapsed, e.g. 750 s at 300 s per point adds 2 energy.
		            Constants.energy += (int)(deltaTime.TotalSeconds/initialtimer);
					if (txtEnergyButton != null)
					{
						txtEnergyButton.text = Constants.energy.ToString();
					}
					
					// The stamp moves to now, so the partial interval's leftover is kept only in
					// StartTime, not in the saved stamp.
					PlayerPrefs.SetString("LocalTime",DateTime.Now.ToBinary().ToString());
					if ( Constants.energy < 0 )
					{
						Constants.energy = 0;
					}
					else if ( Constants.energy >= Constants.FULL_ENERGY )
					{
						Constants.energy = Constants.FULL_ENERGY;
					} 
					else
					{
					    // Remaining seconds of the partial interval, e.g. 750 s at 300 s gives 300
					    // - 150 = 150.
					    StartTime = initialtimer - (int)(deltaTime.TotalSeconds % initialtimer);
					}
				}
				else
				{
					StartTime = initialtimer - (int)(deltaTime.TotalSeconds);
					// A stamp in the future gives a negative delta; the countdown is capped at a
					// full interval and the stamp reset.
					if(StartTime > initialtimer )
					{
						StartTime = initialtimer;
						PlayerPrefs.SetString("LocalTime",DateTime.Now.ToBinary().ToString());
					}
					PlayerPrefs.SetFloat("TimerStartTime", StartTime );
				}
		      
	        }
		}//if ( Constants.energy < Constants.FULL_ENERGY )
		else
		{
			// At full energy the stamp keeps tracking now so no refill builds up while full.
			PlayerPrefs.SetString("LocalTime",DateTime.Now.ToBinary().ToString());
		}
		
		if(Constants.energy >= Constants.FULL_ENERGY)
		{
			Constants.energy = Constants.FULL_ENERGY;
		}
		
		if ( Constants.energy < Constants.FULL_ENERGY )
			StartCoroutine("CallTimer");
		else 
		{
			if (txtEnergyButton != null)
			{
				txtEnergyButton.text = Constants.energy.ToString();
				
				txtEnergyButton.transform.parent.Find("txt-EnergyTimer").GetComponent<TextMesh>().text = string.Empty;
			}
		}
		

	}
	
	/// <summary>
	/// On resume energy is written then read back unchanged, then offline refill is applied again.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		
		if ( pause )
		{
			//save our energy
			PlayerPrefs.SetInt("energy",Constants.energy);
					
			StopCoroutine("CallTimer");			
		}
		else if (isStarted)
		{
			//read our energy
			PlayerPrefs.SetInt("energy",Constants.energy);
			Constants.energy=PlayerPrefs.GetInt("energy");
			ReadLocalTime();
		}
	}
	
	
	public void StopTimer()
	{
		StopCoroutine ("CallTimer");
	}
	
	public void StartTimer()
	{
		StopTimer ();
		StartTime = initialtimer;
		// The first life lost starts the interval now, so time spent with full lives earns none.
		SaveCurrentTime();

		StartCoroutine("CallTimer");
	}
	
	/// <summary>
	/// Ticks once per real second, independent of Time.timeScale, so the countdown runs while the
	/// game is paused.
	/// </summary>
	IEnumerator CallTimer()
	{
		while(true)
		{           
			float t_time = Time.realtimeSinceStartup + TimeValue;
			
			while(Time.realtimeSinceStartup < t_time)
			{
				yield return 0;
			}
			
			if ( Constants.energy < Constants.FULL_ENERGY )
			{
				StartTime-= TimeValue;

				// Formats as minutes and seconds, e.g. 125 s shows 02:05.
				txtDisplayTime = string.Format("{0:D2}:{1:D2}",((int)StartTime/60),((int)StartTime % 60));
				// The main menu's energy button shows the count and the countdown while lives are short.
				if (txtEnergyButton != null)
				{
					txtEnergyButton.transform.parent.GetComponent<Collider>().enabled = true;
					txtEnergyButton.text = Constants.energy.ToString();
					txtEnergyButton.transform.parent.Find("txt-EnergyTimer").GetComponent<TextMesh>().text = txtDisplayTime;
				}
				
				if ( Constants.energy < 0 )
				{	
					Constants.energy = 0;
				}
				if( StartTime <=0)
				{					
					StartTime = initialtimer;					
					
					if ( Constants.energy >= 0 && Constants.energy <= Constants.FULL_ENERGY)
					{
						Constants.energy++;
					}
					if (txtEnergyButton != null)
					{
						txtEnergyButton.text = Constants.energy.ToString();
					}
					
					if ( Constants.energy >=Constants.FULL_ENERGY )
					{
						Constants.energy = Constants.FULL_ENERGY;
						if (txtEnergyButton != null)
						{
							txtEnergyButton.transform.parent.GetComponent<Collider>().enabled = false;
							txtEnergyButton.text = Constants.energy.ToString();
							
							txtEnergyButton.transform.parent.Find("txt-EnergyTimer").GetComponent<TextMesh>().text = string.Empty;
						}
						StopCoroutine("CallTimer");								
						
					}
					
					// Saves now as the stamp so the next offline refill counts from this gained
					// point.
					SaveCurrentTime();
				}
			}//if ( Constants.energy < Constants.FULL_ENERGY )
			else
			{
				StartTime = initialtimer;
				txtDisplayTime = null;

				
				if ( Constants.energy >= Constants.FULL_ENERGY )
				{
					Constants.energy = Constants.FULL_ENERGY;
					if (txtEnergyButton != null)
				{
					txtEnergyButton.transform.parent.GetComponent<Collider>().enabled = false;
					txtEnergyButton.text = Constants.energy.ToString();
					txtEnergyButton.transform.parent.Find("txt-EnergyTimer").GetComponent<TextMesh>().text = string.Empty;
				}
					
				}
				// Leaving the loop ends the coroutine; StartTimer or ReadLocalTime must start it
				// again.
				break;
			}
		}//while(true)
	}//private IEnumerator CallTimer()
	
	
}
