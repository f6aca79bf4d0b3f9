/*
 * Registers a static instance and hides itself; once activated, sizes to a screen-height banner.
 */
using UnityEngine;

public class BannerPlaceholder : MonoBehaviour {

	public static BannerPlaceholder Inst { 
		get; 
		private set; 
	}

	void Awake () {
		Inst = this;
		this.gameObject.SetActive(false);
	}
	
	void Start () {
		var rt = GetComponent<RectTransform>();
		float size = Screen.height * screenHeight;
		// At 1080 pixels and 0.1: 692.2 by 109.
		rt.sizeDelta = new Vector2(size * 6.4f + 1, size + 1);
	}
	
	public float screenHeight = 0.1f;
	
}
