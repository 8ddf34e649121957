using UnityEngine;

public class PELSALIAStartLoading : MonoBehaviour {

    public string SceneToLoad = "MainMenu";
    public float AnimationTime = 1.0f;

	// Use this for initialization
	void Start () {
        // Waits 0.2 s past the animation, so 1.0 loads at 1.2 s.
        this.Invoke("StartLoading", AnimationTime + 0.2f);
    }

    private void StartLoading()
    {
        Application.LoadLevel(SceneToLoad);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
