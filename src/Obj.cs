/*
 * Accumulates frame time and, once it reaches m_timeToLive, either deactivates the GameObject or
 * destroys it; Disable zeroes the count so a reactivated object gets a full lifetime.
 */
using UnityEngine;

public class Obj : MonoBehaviour {
	public float m_timeToLive;
	
	private float m_timeToLiveStore;
	
	public bool m_enableTimeToLive = false;
	
	public bool m_disableOnTimeToLive = false;
	
	private Material m_originalMaterial;
	
	public Material GetOriginalMaterial(){return m_originalMaterial;}
	
	// Use this for initialization
	public virtual void Awake () {
		if(renderer){
			// Stays null when there is no renderer.
			m_originalMaterial = renderer.material;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(m_enableTimeToLive){
			m_timeToLiveStore += Time.deltaTime;
			// Fires every frame past the limit until the object goes inactive or is destroyed.
			if(m_timeToLiveStore >= m_timeToLive){
				if(m_disableOnTimeToLive){
					Disable ();
				}else{
					Kill();
				}
			}
		}
	}
	public void Kill(){
		Destroy(gameObject);
	}
	
	public void Disable(){
		m_timeToLiveStore = 0;
		gameObject.SetActive(false);
	}
	public void Enable(){
		gameObject.SetActive(true);
	}
}
