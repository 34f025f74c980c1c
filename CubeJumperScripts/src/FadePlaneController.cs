using UnityEngine;

public class FadePlaneController : MonoBehaviour {
	
	public GameObject PlaneToFade;
	private Renderer planeRender;
	public Color FadeToColor;
	public float FadePlaneAlpha;
	public float TimeScale = 1.0f;
	
	// Use this for initialization
	void Start () 
	{
		planeRender = PlaneToFade.GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	// LateUpdate is called after Update each frame
	void LateUpdate () 
	{
		//set the fade %
		FadeToColor.a = this.FadePlaneAlpha;

		//apply the fade %
		planeRender.material.color = FadeToColor;
	}

	public void LookAt() 
	{

	}

}
