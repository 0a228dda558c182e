/*
 * Drives a rail vehicle along a Curvy spline through its SplineWalker and manages the train of
 * child vehicles it spawns from prefabs. ProcessSetupSpline instantiates the children, links them
 * to this vehicle and places every car on the spline. After that, speed, crash permission,
 * direction and derailing flow from the parent vehicle to each spawned child, and calls made on a
 * child are first forwarded up to its parent. Collisions are filtered so cars of one train ignore
 * each other, and the parent decides by mass whether a hit derails the train, which then switches
 * to physics and is destroyed ten seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectVehicle : ObjectBase
{	
	//added for vehicle addons
	public bool m_isChild;
	/// <summary>
	/// Walker that moves the car; setup, speed and direction changes write its InitialF, Spline,
	/// Speed and Forward, and GetSpeed falls back to 0 without it.
	/// </summary>
	public Curvy.Controller.SplineWalker m_followScript;
	/// <summary>
	/// Last requested speed as a fraction of m_maxSpeed, clamped to 0..1 by ChangeSpeedSelf.
	/// </summary>
	private float m_speedPercentage;
	public CameraBase m_camera;
	/// <summary>
	/// Walker speed at 100 percent; each spawned child copies the parent's value, so with 0.05 a
	/// speed percentage of 0.5 gives Speed 0.025 on every car.
	/// </summary>
	public float m_maxSpeed = 0.05f;

	public enum AttachmentPoints
	{
		FORWARD = 0,
		SKY,
	}
	private Transform m_cameraAttachmentPoint;
	private Transform m_cameraAttachmentPointStore;

	/// <summary>
	/// Whether collisions may derail the car; while true and not yet crashed, the root rigidbody is
	/// non-kinematic.
	/// </summary>
	private bool m_canCrash;
	/// <summary>
	/// Set once the car leaves the track; OnCollisionEnter then ignores further collisions and
	/// SetCanCrash keeps the root body kinematic whatever it is passed.
	/// </summary>
	private bool m_hasCrashed;

	/// <summary>
	/// Prefab entries for the cars spawned with this one, each giving its own separation distance
	/// and an optional replacement material.
	/// </summary>
	public ObjectVehicleChild[] m_childrenPrefabVehicles;
	/// <summary>
	/// Instances spawned from m_childrenPrefabVehicles in array order; ProcessChangeSpeed compares
	/// its count with the prefab array and KillChildren relies on the order. Destroyed cars stay
	/// listed and test false.
	/// </summary>
	private ArrayList m_spawnedChildren = new ArrayList();
	/// <summary>
	/// Distance from the spline start at which this vehicle is placed when setup positions the
	/// train.
	/// </summary>
	public float m_vehiclesSeparation = 4;
	/// <summary>
	/// Set on each spawned child to the vehicle that spawned it; null on the parent itself, which
	/// is where speed, collision and kill requests end up.
	/// </summary>
	private ObjectVehicle m_parent;

	private AttachmentPoints m_currentAttachementPoint = AttachmentPoints.SKY;

	public AudioClip m_voiceoverSFX;
	public AudioClip m_hornSFX;
	public AudioClip m_engineSFX;
	public AudioClip m_derailVehicleSoundFX;

	/// <summary>
	/// Audio source handed in through PlayEngineSFX and re-parented onto this car;
	/// DetachEngineAudioSource releases it.
	/// </summary>
	private AudioSource m_engineAudioSource;
	private Light m_headLight;

    public float GetSpeedPercentage()
    {
        return m_speedPercentage;
    }
    
    //This section for interacting with the vehicle itself
	public bool CanCrash()
	{
		return m_canCrash;
	}	
	public bool HasCrashed()
	{
		return m_hasCrashed;
	}


    public void SetParent(ObjectVehicle a_parent)
    {
        m_parent = a_parent;
    }
	public ObjectVehicle GetParent()
	{
		return m_parent;
	}
	public AudioSource GetEngineAudioSource()
	{
		return m_engineAudioSource;
	}
	
	public override void Awake()
	{
		base.Awake();
		
		// Crash permission is applied on wake and again in Start after base.Start, so the root
		// rigidbody's kinematic flag is set both times.
		SetCanCrash(true);
	}
	
	public override void Start()
    {
        base.Start();

        // The headlight is searched for by name only when none is assigned, and is switched on
        // only if the weather system reports night.
        if(!m_headLight)
        {
            FindHeadLight(gameObject);

            if(WeatherSystem.Instance)
            {
                if(WeatherSystem.Instance.GetTimeOfDayStatus() == WeatherSystem.TimeOfDay.NIGHT)
                {
                    EnableHeadLight(true);
                }
                else
                {
                    EnableHeadLight(false);
                }
            }
        }

		if (!GetMainPFXSpawner())
		{
			FindPFXSpawners(gameObject);
		}
		
		SetCanCrash(true);

        //the below adds vehicle instantly, BUT before any pickups are spawned
        if (GameController.Instance && GameController.Instance.IsStartOfScene() && !m_isChild)
        {
            // Only non-child vehicles present when the scene starts register themselves here.
            GameController.Instance.RegisterVehicle(this, false, false);
        }
	}

	/// <summary>
	/// Depth-first search for an object named HeadLight holding a Light; it stops once m_headLight
	/// is set, and an object with that name but no Light is not searched below.
	/// </summary>
	private void FindHeadLight(GameObject a_obj)
	{
		if (a_obj.name == "HeadLight")
		{
			if (a_obj.GetComponent<Light>())
			{
				m_headLight = a_obj.GetComponent<Light>();
				return;
			}
		}
		else
		{
			for (int i = 0; i < a_obj.transform.childCount; i++)
			{
				if (!m_headLight)
				{
					FindHeadLight(a_obj.transform.GetChild(i).gameObject);
				}
			}
		}
	}

	public void EnableHeadLight(bool a_enable)
	{
		if (m_headLight)
		{
			m_headLight.enabled = a_enable;
		}
	}


	public float GetSpeed()
	{
		if (m_followScript)
		{
			return m_followScript.Speed;
		}
		return 0f;
	}
	
	/// <summary>
	/// The coroutine has no yield until its last line, so all spawning and placement happen
	/// synchronously during this call.
	/// </summary>
	public void SetupSpline(Curvy.CurvySpline a_spline, float a_speedPercentage, bool a_ignoreIsStartOfSceneContraints = false)
	{
		StartCoroutine(ProcessSetupSpline(a_spline, a_speedPercentage, a_ignoreIsStartOfSceneContraints));
	}
	
	IEnumerator ProcessSetupSpline(Curvy.CurvySpline a_spline, float a_speedPercentage, bool a_ignoreIsStartOfSceneContraints = false)
	{
        // At scene start, positions and speeds are left as authored and only the spline is
        // assigned; a_ignoreIsStartOfSceneContraints forces full placement and speed.
        bool isStartOfScene = false;

        if (GameController.Instance && GameController.Instance.IsStartOfScene())
        {
            isStartOfScene = true;
        }

        if (a_ignoreIsStartOfSceneContraints)
        {
            isStartOfScene = false;
        }
		
        if (GameController.Instance && m_useDefaultMass)
        {
            GameController.Instance.CalculateMass(this);
        }

        // startPos stays 0, so each car's position is just its own separation: a child with
        // separation 4 starts at DistanceToTF(4) and this vehicle at
        // DistanceToTF(m_vehiclesSeparation).
        float startPos = 0;

		for (int cIndex = 0; cIndex < m_childrenPrefabVehicles.Length; cIndex ++)
		{
			ObjectVehicle t_vehicleObj = Instantiate(m_childrenPrefabVehicles[cIndex].m_childrenPrefabVehicle) as ObjectVehicle;
			// The list reaching the prefab count is what a waiting ProcessChangeSpeed polls for.
			m_spawnedChildren.Add(t_vehicleObj);

            if (transform.GetComponent<ObjectVehicle>())
            {
                t_vehicleObj.SetParent(transform.GetComponent<ObjectVehicle>());
            }

			t_vehicleObj.m_maxSpeed = m_maxSpeed;
			
			if (GameController.Instance && t_vehicleObj.m_useDefaultMass)
			{
				GameController.Instance.CalculateMass(t_vehicleObj);
			}
			
			if (t_vehicleObj.m_followScript)
			{
                if (!isStartOfScene)
                {
                    t_vehicleObj.m_followScript.InitialF = a_spline.DistanceToTF(startPos + m_childrenPrefabVehicles[cIndex].m_childrenVehiclesSeparation);
                }

				t_vehicleObj.m_followScript.Spline = a_spline;
			}

            if (!isStartOfScene)
            {
                // On a child, ChangeSpeed is forwarded to this vehicle, which then sets the speed
                // of itself and every spawned child.
                t_vehicleObj.ChangeSpeed(a_speedPercentage);
            }
            
			if (m_childrenPrefabVehicles[cIndex].m_replaceMaterial)
			{
				ReplaceMaterial(m_childrenPrefabVehicles[cIndex].m_replaceMaterial, t_vehicleObj.gameObject);
			}
		}
		
		if (m_followScript)
		{
            if (!isStartOfScene)
            {
                m_followScript.InitialF = a_spline.DistanceToTF(startPos + m_vehiclesSeparation);
            }

			m_followScript.Spline = a_spline;
		}
		
        if (!isStartOfScene)
        {
            ChangeSpeed(a_speedPercentage);
        }

		yield return null;
	}
	
	/// <summary>
	/// A child passes the call up once with a_escalate false, and the parent applies it to every
	/// spawned child with a_escalate false, so the call does not bounce back and forth.
	/// </summary>
	public void SetCanCrash(bool a_canCrash, bool a_escalate = true)
	{
		if (m_isChild && a_escalate && m_parent)
		{
			m_parent.SetCanCrash(a_canCrash, false);
		}
		
		m_canCrash = a_canCrash;
		
		// The root body is simulated only while crashing is allowed and no crash has happened; in
		// every other case it is kept kinematic.
		if (m_canCrash == true && m_hasCrashed == false)
		{
			if (m_rootObj && m_rootObj.rigidbody)
			{
                m_rootObj.rigidbody.isKinematic = false;
			}
		}
		else
		{
			if (m_rootObj && m_rootObj.rigidbody)
			{
				m_rootObj.rigidbody.isKinematic = true;
			}
		}
		
		for(int i = 0;i < m_spawnedChildren.Count; i++)
		{
			ObjectVehicle t_vehicleObj = m_spawnedChildren[i] as ObjectVehicle;
			t_vehicleObj.SetCanCrash(a_canCrash, false);
		}
	}
	
	public void ChangeSpeed(float a_speedPercentage)
	{
		StartCoroutine(ProcessChangeSpeed(a_speedPercentage));
	}
	
	IEnumerator ProcessChangeSpeed(float a_speedPercentage)
	{
		// At scene start this waits frame by frame until every child prefab has been spawned, so
		// the speed reaches the full train.
		if (GameController.Instance && GameController.Instance.IsStartOfScene())
        {
			while(m_childrenPrefabVehicles.Length != m_spawnedChildren.Count)
			{
				yield return null;
			}
		}
		
		// A child hands the request to its parent and stops, leaving the parent to set the whole
		// train.
		if (m_parent)
		{
			m_parent.ChangeSpeed(a_speedPercentage);
			yield break;
		}
		else
		{
			ChangeSpeedWithChildren(a_speedPercentage);
		}
		
		yield return null;
	}
	
	private void ChangeSpeedSelf(float a_speedPercentage)
	{
		// Out-of-range input is clamped: 1.5 becomes 1, giving Speed equal to m_maxSpeed.
		a_speedPercentage = Mathf.Clamp(a_speedPercentage, 0f, 1f);
		m_speedPercentage = a_speedPercentage;
		m_followScript.Speed = m_maxSpeed * m_speedPercentage;
		
		
		if (GetMainPFXSpawner())
		{			
			// The main particle spawner is active only above a walker speed of 2, which needs
			// m_maxSpeed above 2 because the percentage is at most 1.
			if (m_followScript.Speed > 2.0f)
			{
				GetMainPFXSpawner().gameObject.SetActive(true);
			}
			else
			{
				GetMainPFXSpawner().gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Children are set through ChangeSpeedSelf directly, so their own forwarding to the parent is
	/// bypassed.
	/// </summary>
	private void ChangeSpeedWithChildren(float a_speedPercentage, bool a_updateChildren = true)
	{
		ChangeSpeedSelf(a_speedPercentage);
		
		if (a_updateChildren)
		{
			for(int i = 0; i < m_spawnedChildren.Count; i++)
			{
				ObjectVehicle t_vehicleObj = m_spawnedChildren[i] as ObjectVehicle;
				t_vehicleObj.ChangeSpeedSelf(a_speedPercentage);
			}
		}
	}

	public void AttachCamera(CameraBase a_camera, AttachmentPoints a_attachmentPoint)
	{
		StartCoroutine(ProcessAttachCamera(a_camera, a_attachmentPoint));
	}
	
	IEnumerator ProcessAttachCamera(CameraBase a_camera, AttachmentPoints a_attachmentPoint)
	{	
		// Attachment happens 0.1 seconds after the request; nothing is attached if the camera or
		// GameController is gone by then.
		yield return new WaitForSeconds(0.1f);
		
		if (a_camera && GameController.Instance)
		{
			m_camera = a_camera;
			m_currentAttachementPoint = a_attachmentPoint;
			
			// Forward view aligns the camera with the vehicle and targets it, while sky view
			// retargets a TBOrbitEdit orbit if the camera has one.
			if (a_attachmentPoint == AttachmentPoints.FORWARD)
			{
				m_camera.transform.forward = this.transform.forward;
				m_camera.m_target = this.transform;
                GameController.Instance.EnableCamera(GameController.Cameras.VEHICLE);
			}
			else if (a_attachmentPoint == AttachmentPoints.SKY)
			{
				m_cameraAttachmentPointStore = this.transform;
				
				if (m_camera.GetComponent<TBOrbitEdit>())
				{
					m_camera.GetComponent<TBOrbitEdit>().target = this.transform;
				}

                GameController.Instance.EnableCamera(GameController.Cameras.SKY);
			}
		}
	}
	
	public void DetachFromTrack(ObjectBase a_objWeHit = null)
	{		
		// The push scales with the current walker speed; a zero or negative speed falls back to
		// 0.5.
		float t_calcedForceToUse = m_followScript.Speed;
		if (t_calcedForceToUse <= 0)
		{
			t_calcedForceToUse = 0.5f;
		}
		
		if (this && transform.GetComponent<Curvy.Controller.SplineWalker>())
		{
			transform.GetComponent<Curvy.Controller.SplineWalker>().enabled = false;
		}
		if (m_rootObj && m_rootObj.rigidbody)
		{
			m_rootObj.rigidbody.isKinematic = false;
			m_rootObj.rigidbody.useGravity = true;
			// The crashed flag is set only when there is a root rigidbody to release.
			m_hasCrashed = true;
			
			if (a_objWeHit)
			{
				// The push points from the hit object to this car, scaled by speed, 2.5 and the
				// hit object's force factor, with the vertical part multiplied by 5; speed 0.5 and
				// factor 2 give length 2.5 before that boost. The same vector is applied as
				// torque.
				Vector3 t_force = m_rootObj.transform.position - a_objWeHit.transform.position;
				t_force = (t_force.normalized * t_calcedForceToUse) * 2.5f * a_objWeHit.m_objForceToVehicles;
				t_force.y = t_force.y * 5.0f;
				m_rootObj.rigidbody.AddForce(t_force, ForceMode.VelocityChange);
				m_rootObj.rigidbody.AddTorque(t_force, ForceMode.VelocityChange);
			}
		}
		
		// Each spawned child derails with the same hit object, so the whole train leaves the
		// track.
		for(int i = 0;i < m_spawnedChildren.Count; i++)
		{
			ObjectVehicle t_vehicleObj = m_spawnedChildren[i] as ObjectVehicle;
			t_vehicleObj.DetachFromTrack(a_objWeHit);
		}
        
        if (GetMainPFXSpawner())
        {
            GetMainPFXSpawner().gameObject.SetActive(false);
        }
        StopVehicleEngine();
        EnableHeadLight(false);
        StartPhysicsCleanup();
        // With engine, headlight and particles stopped, the car is scheduled for destruction ten
        // seconds later.
        AutoKill();

        if (GameController.Instance)
        {
            GameController.Instance.DisplayFingerAddVehicle(3f);
        }
	}
    void AutoKill()
    {
        if (!this)
        {
            return;
        }

        StartCoroutine(ProcessAutoKill());
    }
    IEnumerator ProcessAutoKill()
    {
        // The !this checks use Unity's destroyed-object comparison; it is checked again after the
        // wait because the vehicle may have been destroyed meanwhile.
        if (!this)
        {
            yield break;
        }
        yield return new WaitForSeconds(10f);
        if (!this)
        {
            yield break;
        }

        if (GameController.Instance)
        {
            GameController.Instance.DestroyVehicle(this, true);
        }
    }
	
	public void DetachCamera()
	{
		m_camera = null;
	}
	
	void Update()
	{

	}
	
	public void SwitchDirections(bool a_forward)
	{
		if (m_followScript)
		{
			// The car is turned to its renderer's rotation plus 180 degrees about Y and the walker
			// direction is set; each child repeats this.
			transform.eulerAngles = m_renderer.transform.eulerAngles + (180 * Vector3.up);
			m_followScript.Forward = a_forward;
		}
		
		
		for(int i = 0; i < m_spawnedChildren.Count; i++)
		{
			ObjectVehicle t_vehicleObj = m_spawnedChildren[i] as ObjectVehicle;
			t_vehicleObj.SwitchDirections(a_forward);
		}
	}
	
	void OnTriggerEnter(Collider a_obj)
	{
		if (a_obj)
		{
			// A trigger tagged PickupPoint makes the IndustryBase on its parent object spawn; any
			// other ObjectBase except the main vehicle is destroyed by this vehicle.
			if (a_obj.tag == "PickupPoint")
			{
				if (a_obj.transform.parent.GetComponent<IndustryBase>())
				{
					IndustryBase t_industryObj = a_obj.transform.parent.GetComponent<IndustryBase>();
					if (t_industryObj)
					{
						t_industryObj.Spawn(true);
					}
				}
			}
			else if (a_obj.GetComponent<ObjectBase>())
			{
				ObjectBase t_objBase = a_obj.GetComponent<ObjectBase>();
				
				if (t_objBase && t_objBase.m_objectID != ObjectBase.ObjectID.MAIN_VEHICLE)
				{
					t_objBase.ProcessDestruction(this, a_obj.transform.position);
				}
			}
		}
	}
	
	void OnCollisionEnter(Collision a_collision)
    {
		// Once derailed, a car ignores further collisions.
		if (m_hasCrashed)
		{
			return;
		}
		
		if (m_canCrash == true && a_collision.gameObject != null)
		{
			// Objects tagged Input, Ground or Wall are ignored.
			if (a_collision.gameObject.tag != "Input" &&
				a_collision.gameObject.tag != "Ground" &&
				a_collision.gameObject.tag != "Wall")
			{
				if (a_collision.transform.GetComponent<ObjectVehicle>())
				{
					bool t_isChild = false;
					ObjectVehicle t_vehicleObj = a_collision.transform.GetComponent<ObjectVehicle>();
					
					if (t_vehicleObj == this)
					{
						return;
					}
					else
					{
						// Cars of one train pass through each other: two children of the same
						// parent, a parent and its child, or a child and its parent.
						if (t_vehicleObj.m_isChild && m_isChild)
						{
							if (t_vehicleObj.GetParent() == m_parent)
							{
								//the same children, don't let them collide
								return;
							}
						}
						else if (t_vehicleObj.m_isChild)
						{
							if (t_vehicleObj.GetParent() == this)
							{
								//childs parent, no crash
								return;
							}
						}
						else if (m_isChild)
						{
							if (t_vehicleObj == m_parent)
							{
								//this parent, no crash
								return;
							}
						}
					}
					
					// The spawned list is also checked, so a child of this vehicle is ignored even
					// when its m_isChild flag is not set.
					for(int i = m_spawnedChildren.Count - 1; i >= 0 ; i--)
					{
						ObjectVehicle t_child = m_spawnedChildren[i] as ObjectVehicle;
						if (t_child == t_vehicleObj)
						{
							t_isChild = true;
							break;
						}
					}
					
					if (t_isChild == false)
					{	
						if (a_collision.contacts.Length > 0)
                        {
                            // Only the first contact point is used as the hit location.
                            DetermineCollision(t_vehicleObj, a_collision.contacts[0].point);
                        }
					}
				}
				else if (a_collision.transform.GetComponent<ObjectBase>())
				{
					ObjectBase t_objBase = a_collision.transform.GetComponent<ObjectBase>();

					if (a_collision.contacts.Length > 0)
					{
                        // A non-vehicle object may derail this train and is then destroyed by it
                        // unless it is the main vehicle.
                        DetermineCollision(t_objBase, a_collision.contacts[0].point);

						if (t_objBase.m_objectID != ObjectBase.ObjectID.MAIN_VEHICLE)
						{
							t_objBase.ProcessDestruction(this, a_collision.contacts[0].point);
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Children defer to their parent, so the parent's rigidbody mass decides for the whole train.
    /// </summary>
    public void DetermineCollision(ObjectBase a_objHit, Vector3 a_hitPoint)
    {
        if (m_parent)
        {
            m_parent.DetermineCollision(a_objHit, a_hitPoint);
        }
        else if (m_rootObj != null && m_rootObj.rigidbody != null)
        {
            // Derailing needs a hit object at least as heavy as the root body and not a DELIVERY
            // object: mass 5 against 3 derails, mass 2 against 3 does not.
            if (a_objHit.m_onRigidbodyMass >= m_rootObj.rigidbody.mass && 
                a_objHit.m_objectID != ObjectBase.ObjectID.DELIVERY)
            {
                if (ParticleEffectsManager.Instance && GameController.Instance)
                {
                    ParticleEffectsManager.Instance.SpawnPFX(ParticleEffectsManager.PFX.EXPLOSION, a_hitPoint, null);
                }
                if (SoundManager.Instance)
                {
                    SoundManager.Instance.PlayClipAtPoint(m_derailVehicleSoundFX, transform.position, 0.9f, 1.1f);
                }
                DetachFromTrack(a_objHit);
            }
        }
    }
	
	/// <summary>
	/// Killing a child makes its parent destroy that car and the ones after it; killing the parent
	/// kills its children from last to first and then itself through the base class.
	/// </summary>
	public override void Kill()
	{
		if (m_parent)
		{
			m_parent.KillChildren(this);
		}
		else
		{
			for(int i = m_spawnedChildren.Count - 1; i >= 0 ; i--)
			{
				ObjectVehicle t_child = m_spawnedChildren[i] as ObjectVehicle;
				
				if (t_child)
				{
					t_child.Kill();
				}
			}
			
			base.Kill();
		}
	}
	
	private void KillChildren(ObjectVehicle a_childVehicle)
	{
		bool t_reachedChild = false;
		// Walks from the given child to the last one, destroying each; cars before it remain.
		for(int i = 0; i < m_spawnedChildren.Count; i++)
		{
			ObjectVehicle t_child = m_spawnedChildren[i] as ObjectVehicle;
			if (t_child)
			{
				if (t_reachedChild)
				{
					InstantDestroy(t_child);
				}
				else if (t_child == a_childVehicle)
				{
					t_reachedChild = true;
					InstantDestroy(t_child);
				}
			}
		}
	}
	
	private void InstantDestroy(ObjectVehicle a_childVehicle)
	{
		if (a_childVehicle)
		{
			Destroy(a_childVehicle.gameObject);
		}
	}
	
	/// <summary>
	/// Returns the facing direction scaled to length 25.
	/// </summary>
	public Vector3 GetForward()
	{
		return transform.forward.normalized * 25f;
	}
	
	public void ReplaceMaterial(Material a_mat, GameObject a_obj)
	{
		StartCoroutine(ProcessReplaceMaterial(a_mat, a_obj));
	}
	IEnumerator ProcessReplaceMaterial(Material a_mat, GameObject a_obj)
	{
		// Materials are replaced 0.25 seconds after the request.
		yield return new WaitForSeconds(0.25f);
		SubReplaceMaterial(a_mat, a_obj);
	}
	/// <summary>
	/// Sets the shared material on this object and every descendant that has a renderer, children
	/// first.
	/// </summary>
	private void SubReplaceMaterial(Material a_mat, GameObject a_obj)
	{
		for (int i = 0; i < a_obj.transform.childCount; i ++)
		{
			SubReplaceMaterial(a_mat, a_obj.transform.GetChild(i).gameObject);
			
		}
		
		if (a_obj.renderer)
		{
			a_obj.renderer.sharedMaterial = a_mat;
		}
	}
	
	//engine sfx
	private void SetEngineAudioSource(AudioSource a_source)
	{
		// The source is parented to the renderer when there is one, otherwise to this vehicle, and
		// moved onto it so the engine sound follows the car.
		m_engineAudioSource = a_source;
		
		if (m_renderer)
		{
            if (m_engineAudioSource)
            {
                m_engineAudioSource.transform.parent = m_renderer.transform;
            }

            if (m_engineAudioSource)
            {
                m_engineAudioSource.transform.position = m_renderer.transform.position;
            }
		}
		else
		{
            if (m_engineAudioSource)
            {
                m_engineAudioSource.transform.parent = this.transform;
            }

            if (m_engineAudioSource)
            {
                m_engineAudioSource.transform.position = transform.position;
            }
		}
	}
	
	/// <summary>
	/// Releases the source from this car, optionally stopping it first; the source object itself
	/// stays in the scene.
	/// </summary>
	public void DetachEngineAudioSource(bool a_stopAudioSource = false)
	{
		if (m_engineAudioSource)
		{
			if (a_stopAudioSource)
			{
				StopVehicleEngine();
			}
			
			m_engineAudioSource.transform.parent = null;
			m_engineAudioSource = null;
		}
	}

	/// <summary>
	/// A child also forwards to its parent, so both take the same source and whichever runs
	/// SetEngineAudioSource last holds it.
	/// </summary>
	public void PlayEngineSFX(AudioSource a_source, float a_vehicleSpeedPercentage)
	{
		if (m_parent)
		{
			m_parent.PlayEngineSFX(a_source, a_vehicleSpeedPercentage);
		}
		
		StartCoroutine(PlayVehicleEngine(a_source, a_vehicleSpeedPercentage));
	}
	IEnumerator PlayVehicleEngine(AudioSource a_source, float a_vehicleSpeedPercentage)
	{
        int count = 0;
        //add a count to break out out of while statement.

        while(m_renderer == null && count < 60)
        { 
			// Waits for the renderer for at most 60 frames, then continues without it.
			yield return null;
            count ++;
        }

		SetEngineAudioSource(a_source);
		
		if (SoundManager.Instance)
        {
			SoundManager.Instance.PlayVehicleEngine(m_engineSFX);
		}
		ChangeVehicleEnginePitch(a_vehicleSpeedPercentage);
	}

	public void ChangeVehicleEnginePitch(float a_speedPercentage)
	{
		if (m_engineAudioSource != null && m_engineAudioSource.clip != null)
		{
			// Pitch follows speed with a factor of 1.15: 0.5 gives 0.575 and full speed 1.15;
			// nothing changes when no clip is set.
			m_engineAudioSource.pitch = a_speedPercentage * 1.15f;
		}
	}
	
	public void StopVehicleEngine()
	{
		if (m_engineAudioSource != null && m_engineAudioSource.clip != null)
		{
			m_engineAudioSource.Stop();
		}
	}
	
	public override void TapObject ()
	{
		if (SoundManager.Instance && m_rootObj)
		{
			SoundManager.Instance.PlayClipAtPoint(m_hornSFX, m_rootObj.transform.position, 0.9f, 1.1f);
		}
	}

    
}
