using UnityEngine;

public class WrapTextMesh : MonoBehaviour {
	/// <summary>
	/// This is compared against world-space bounds, so it is in world units and object scale
	/// changes how much text fits.
	/// </summary>
	public float desiredWidthOfMesh=20;
	private bool isTextmesh = true;
	public void UnderLine(){
		if(this.GetComponent<LocaleText>()!=null){
			if(this.GetComponent<LocaleText>().TxtID=="txt_privacyPolicy"){
			}			
		}
	}
	//Word wrap for Text Mesh objects
	public void Wrap() {
		string charSeed = " ";
		TextMesh myMesh = null;
		EasyFontTextMesh myEfTextMesh = null;
		string s = string.Empty;//current text
		
		//check textmesh or easyfonttextmesh and set text to variable s
		if(this.GetComponent<TextMesh>()!=null){
			
			isTextmesh = true;
			myMesh = this.GetComponent<TextMesh>();
			s = myMesh.text;
			
		}else if(this.GetComponent<EasyFontTextMesh>()!=null){
			
			isTextmesh = false;
			myEfTextMesh = this.GetComponent<EasyFontTextMesh>();
			s = myEfTextMesh.Text;
		}
		
		string[] words = s.Split(' ');			

		//set splitting seed by checking if there are any spaces, if not split txt by character
		if(words.Length<=1){
			// Splitting on an empty pattern gives one piece per character plus an empty piece at
			// each end ("ab" gives "", "a", "b", ""). The empty pieces add nothing because the
			// separator is also empty here.
			words = null; charSeed = string.Empty; words = System.Text.RegularExpressions.Regex.Split(s, string.Empty);
		}
	
		string sb = string.Empty;//output text mesh
		string sbtemp = string.Empty;//check if > desierd width then intert newLine and add string to sb
						
		for (int i = 0; i < words.Length; i++) {
			
			// A space is appended after every word, including the last, so the output ends with a
			// space.
			sbtemp += words[i]+charSeed;
			
			//if text mesh > desiered width
			float _meshWidth;
			if(isTextmesh){
				
				// The label is rewritten with each partial line so it can be measured. The end
				// of Wrap replaces that text with the wrapped result.
				myMesh.text = sbtemp;
				//save mesh rotation
				Quaternion objRotation = myMesh.transform.rotation;
				//reset rotation for boundry calculation
				myMesh.transform.rotation = Quaternion.identity;
				//set meshwidth variable = text width
				_meshWidth =myMesh.GetComponent<MeshRenderer>().bounds.size.x;
				//reset mesh rotation
				myMesh.transform.rotation = objRotation;
				
			}else{
				
				myEfTextMesh.Text = sbtemp;
				Quaternion objRotation = myEfTextMesh.transform.rotation;
				myEfTextMesh.transform.rotation = Quaternion.identity;
				_meshWidth = myEfTextMesh.GetComponent<MeshRenderer>().bounds.size.x;
				myEfTextMesh.transform.rotation = objRotation;
				
		}
			//if current text mesh size > desired boundry append new line char
			if(_meshWidth>desiredWidthOfMesh){

				// Restart the line buffer with the word that overflowed, so later widths measure
				// only the current line, not all the text so far.
				sbtemp = words[i]+charSeed;				

				// No newline goes before the first line. A single word wider than the limit stays
				// on one line and is never broken.
				if(sb==string.Empty){
					sb += words[i] + charSeed;
					
				}else{
					sb += "\n" +words[i]+ charSeed; 
				}					
			}else{
				//add to string if text mesh < desired width
				sb += words[i] +charSeed;
			}
		}
		
		//output wordwrap text
		if(isTextmesh){
			myMesh.text = sb;
		}else{
			myEfTextMesh.Text = sb;
	}
}

	//Word wrap for Text Mesh objects, character by character
	public void WrapBYcharacters() {
		string charSeed = " ";
		TextMesh myMesh = null;
		EasyFontTextMesh myEfTextMesh = null;
		string s = string.Empty;//current text
		
		//check textmesh or easyfonttextmesh and set text to variable s
		if(this.GetComponent<TextMesh>()!=null){
			
			isTextmesh = true;
			myMesh = this.GetComponent<TextMesh>();
			s = myMesh.text;
			
		}else if(this.GetComponent<EasyFontTextMesh>()!=null){
			
			isTextmesh = false;
			myEfTextMesh = this.GetComponent<EasyFontTextMesh>();
			s = myEfTextMesh.Text;
		}

		//split txt by character
		charSeed = string.Empty; string[] words = System.Text.RegularExpressions.Regex.Split(s, string.Empty);
		
		string sb = string.Empty;//output text mesh
		string sbtemp = string.Empty;//check if > desierd width then intert newLine and add string to sb
		
		for (int i = 0; i < words.Length; i++) {
			
			sbtemp += words[i]+charSeed;
			
			//if text mesh > desiered width
			float _meshWidth;
			if(isTextmesh){
				
				myMesh.text = sbtemp;
				//save mesh rotation
				Quaternion objRotation = myMesh.transform.rotation;
				//reset rotation for boundry calculation
				myMesh.transform.rotation = Quaternion.identity;
				//set meshwidth variable = text width
				_meshWidth =myMesh.GetComponent<MeshRenderer>().bounds.size.x;
				//reset mesh rotation
				myMesh.transform.rotation = objRotation;
				
			}else{
				
				myEfTextMesh.Text = sbtemp;
				Quaternion objRotation = myEfTextMesh.transform.rotation;
				myEfTextMesh.transform.rotation = Quaternion.identity;
				_meshWidth = myEfTextMesh.GetComponent<MeshRenderer>().bounds.size.x;
				myEfTextMesh.transform.rotation = objRotation;
				
			}
			//if current text mesh size > desired boundry append new line char
			if(_meshWidth>desiredWidthOfMesh){
				
				sbtemp = words[i]+charSeed;				
				
				if(sb==string.Empty){
					sb += words[i] + charSeed;
					
				}else{
					sb += "\n" +words[i]+ charSeed; 
				}					
			}else{
				//add to string if text mesh < desired width
				sb += words[i] +charSeed;
			}
		}
		
		//output wordwrap text
		if(isTextmesh){
			myMesh.text = sb;
		}else{
			myEfTextMesh.Text = sb;
		}
	}
}
