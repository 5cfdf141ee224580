// The game's two scenes, built in code since no scene file came with the scripts: what the scripts find in them.
using UnityEngine;

public static class Scenes {
	public static void Register() {
		EngineHost.RegisterScene("Loading", BuildLoading);
		EngineHost.RegisterScene("Main", BuildMain);
	}

	static void BuildLoading() {
		new GameObject("LoadMainScene").AddComponent<s_LoadMainScene>();
	}

	// Objects are built inactive and woken once their inspector fields are set, as a scene load does.
	static void BuildMain() {
		GameObject cam = new GameObject("Main Camera");
		cam.SetActive(false);
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		cam.AddComponent<AudioSource>();
		cam.AddComponent<CameraAspectSetter>();
		cam.AddComponent<GooglePlayGameServices>();
		cam.AddComponent<CloudDataController>();
		cam.AddComponent<s_megaBonusManager>();
		cam.AddComponent<s_Energy>();
		cam.AddComponent<XMLParser>().UICamera = camera;
		cam.AddComponent<FacebookHelper>();

		GameObject popups = new GameObject("PopupManager");
		popups.SetActive(false);
		GameObject sound = new GameObject("SoundObj");
		sound.transform.parent = popups.transform;
		sound.AddComponent<AudioSource>();
		PopupManager manager = popups.AddComponent<PopupManager>();
		manager.UICamera = camera;
		manager.SoundObj = sound;
		manager.Main_bg_sound = (AudioClip)Resources.Load("Sounds/main_bg", typeof(AudioClip));
		popups.AddComponent<GameDataManager>();

		GameObject frequency = new GameObject("FrequencyManager_BC2");
		frequency.SetActive(false);
		GameObject cbCollider = new GameObject("CB_Collider");
		cbCollider.transform.parent = frequency.transform;
		cbCollider.AddComponent<BoxCollider>();
		cbCollider.SetActive(false);
		frequency.AddComponent<FrequencyManager_BC2>().CB_Collider = cbCollider.transform;

		popups.SetActive(true);
		cam.SetActive(true);
		frequency.SetActive(true);
		manager.SpawnObjectFromResource("prefabs", "loadingScreen");
		manager.SpawnObjectFromResource("prefabs", "p_mainscreen");
	}
}
