/*
 * Base behaviour for placeable scene objects. It locks or unlocks the object by purchase pack and
 * hides locked objects after a timed countdown. It finds its renderer, animator, snap object,
 * light and particle spawner in its child hierarchy, and it walks the object either to random
 * ground points or along a chain of snap nodes. It also turns vehicle collisions into impulses,
 * effects, sounds and a later physics cleanup. Awake caches scale, rotation and collider and
 * subscribes to pack unlocks. Start settles the lock state, runs the Setup coroutine, may start
 * moving, and waits for server data to replace the lock timer range. Movement, hit handling and
 * cleanup share m_hitByObject: while it is set, ProcessMove yields each frame and leaves the
 * object to physics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Subclasses can override Awake, Start, Setup, Kill, OnCollisionEnter and TapObject. An override
/// of Awake or Start that skips the base call also skips the pack subscription, the lock decision
/// and setup.
/// </summary>
public class ObjectBase : MonoBehaviour
{
	/// <summary>
	/// Passed to IsObjectUnlocked in Start, so a single object can be unlocked without its whole
	/// pack.
	/// </summary>
	public int m_id = -1;
	public ObjectID m_objectID = ObjectID.NONE;
	public string m_name = string.Empty;
	public string m_iconSpriteName = string.Empty;
	public int m_VCAmount = 0;
	/// <summary>
	/// Start and ProcessUnlockPack compare this with owned or newly unlocked packs.
	/// </summary>
	public PurchaseController.PackID m_packID = PurchaseController.PackID.NONE;
	protected Renderer m_renderer = null;
	protected Collider m_collider = null;
	/// <summary>
	/// Defaults to this GameObject in Awake. Rigidbody, scale and random rotation work act on this
	/// root, not on the component's own transform.
	/// </summary>
	protected GameObject m_rootObj = null;
	/// <summary>
	/// Filled by FindSnapObject during setup or refresh, or set from outside through SetSnapObj.
	/// Move uses it for snapping.
	/// </summary>
	private ObjectSnap m_snapObj = null;
	/// <summary>
	/// Snap step in degrees for Rotate. A value of 0 gives free rotation.
	/// </summary>
	public float m_rotationDegreeToSnap = 0f;
	/// <summary>
	/// Accumulated virtual yaw fed by Rotate. The previous value is the yaw at the last snap step,
	/// and a step fires once the two differ by more than m_rotationDegreeToSnap.
	/// </summary>
	private float m_rotationYValue = 0.0f;
	private float m_rotationYValuePrevious = 0.0f;
	/// <summary>
	/// Material captured by SaveMaterial and put back by ResetMaterial.
	/// </summary>
	private Material m_selectedObjectMaterialPrevious = null;
	public bool m_randomRotationEnabled = true;
	public bool m_randomScaleEnabled = true;
	public float m_randomScaleMin = 0.7f;
	public float m_randomScaleMax = 1.3f;
	/// <summary>
	/// Local scale captured in Awake. RandomScale(true) multiplies this, so repeated calls do not
	/// compound.
	/// </summary>
	private Vector3 m_originalScale = Vector3.one;
	public bool m_spawnOnStartOfScene = true;
	public bool m_clearChildrenOnSpawn = true;
	/// <summary>
	/// Prefab instantiated m_objectToSpawnAmount times as children during ProcessSetup.
	/// </summary>
	public GameObject m_objectToSpawn = null;
	public int m_objectToSpawnAmount = 0;
	public bool m_objectToSpawnRandomPos = false;
	public Vector3 m_objectToSpawnPosOffset = Vector3.zero;
	private AnimationBase m_animator = null;
	public bool m_moveOnStart = false;
	public bool m_neverRandomMove = false;
	/// <summary>
	/// When set, SelectGoToPos replaces the target's y with the ground value from GameController.
	/// </summary>
	public bool m_moveToGround = false;
	public enum MoveStatus
	{
		NONE,
		RANDOM,
		PATH 
	};
	public enum ObjectID
	{
		TREE,
		ROCK,
		OTHER,
		TUNNEL,
		CHARACTER,
		FENCE,
		ROAD,
		VEHICLE,
		ALL,
		NONE,
		MAIN_VEHICLE,
		BUILDING,
		DELIVERY
	};
	public MoveStatus m_moveStatus = MoveStatus.NONE;
	/// <summary>
	/// True while a ProcessMove loop should keep running. MoveStop clears it, and the loop exits at
	/// its next check.
	/// </summary>
	private bool m_moving = false;
	public float m_moveSpeedMin = 1;
	public float m_moveSpeedMax = 1.6f;
	/// <summary>
	/// m_moveSpeed is the live speed and is zeroed during pauses. m_moveSpeedStore is the speed
	/// drawn by MoveStart, restored after each pause.
	/// </summary>
	private float m_moveSpeed = 1;
	private float m_moveSpeedStore = 1;
	public float m_moveDelayMin = 0.5f;
	public float m_moveDelayMax = 1.5f;
	private Vector3 m_gotoPos = Vector3.zero;
	public ObjectSnap m_pathStartObj = null;
	/// <summary>
	/// Position one frame earlier. Used to detect a stuck object that moves without a rigidbody.
	/// </summary>
	private Vector3 m_previousMovePos = Vector3.zero;
	/// <summary>
	/// m_pathObj is the node currently walked to. m_pathObjStore holds the snap children already
	/// used, so DeterminePathObj will not lead back along them.
	/// </summary>
	private ObjectSnap m_pathObj = null;
	private ArrayList m_pathObjStore = new ArrayList();
	private float m_moveRotSpeed = 20;
	/// <summary>
	/// Distance below which the target counts as reached. Also the boundary between moving and
	/// choosing the next target.
	/// </summary>
	private float m_gotoPosThreshold = 0.4f;
	public ListItemObject m_listItem = null;
	public bool m_onStartSpawnRigidybody = false;
	public bool m_neverRemoveRigidybody = false;
	public bool m_isTraversable = false;
	public bool m_canTraverse = false;
	public bool m_useDefaultMass = true;
	public float m_onRigidbodyMass = 1f;
	public bool m_onRigidbodyUseGravity = true;
	public bool m_onRigidbodyIsKinematic = false;
	public bool m_onRigidbodyLockPosX = false;
	public bool m_onRigidbodyLockPosY = false;
	public bool m_onRigidbodyLockPosZ = false;
	public bool m_onRigidbodyLockRotX = false;
	public bool m_onRigidbodyLockRotY = false;
	public bool m_onRigidbodyLockRotZ = false;
	/// <summary>
	/// Set by ProcessingDestruction when an impulse is applied and cleared by
	/// ProcessPhysicsCleanup. ProcessMove waits while it is true.
	/// </summary>
	private bool m_hitByObject = false;
	public bool m_destroyOnHit = false;
	public bool m_tryToHitSurroundingObjsOnHit = true;
	public float m_objForceToObjs = 1f;
	public float m_objForceToVehicles = 1f;
	public float m_tryToHitSurroundingObjsRadius = 1f; 
	/// <summary>
	/// m_isSetup becomes true only when ProcessSetup finishes. m_processingSetup stops Setup from
	/// starting a second setup coroutine.
	/// </summary>
	private bool m_isSetup = false;
	private bool m_processingSetup = false;
	private bool m_processingPhysicsCleanup = false;
	public ParticleEffectsManager.PFX m_pfxOnHit = ParticleEffectsManager.PFX.NONE;
	public ParticleEffectsManager.PFX m_pfxOnFirstHit = ParticleEffectsManager.PFX.NONE;
	public ParticleEffectsManager.PFX m_pfxOnDestroy = ParticleEffectsManager.PFX.NONE;
	public bool m_pfxOnHitUseHitPoint = true;
	/// <summary>
	/// Cleared after the first non-destroying hit, so first-hit effects play once per object.
	/// </summary>
	private bool m_isFirstHit = true;
	public bool m_pfxOnFirstHitEnabled = false;
	public bool m_pfxOnDestroyToGround = false;
	public AudioClip m_sFXPlaceObj = null;
	public AudioClip m_sFXHitObj = null;
	public AudioClip m_sFXFirstHitObj = null;
	public AudioClip m_sFXDestroyObj = null;
	private bool m_processingDestruction = false;
	private ParticleEffectsSpawner m_mainPFXSpawner = null;
	private Light m_mainLight = null;
	
	/// <summary>
	/// m_lockObject means the lock countdown is running. m_isLocked means Lock has run.
	/// m_lockObjectTimer counts seconds toward m_lockObjectTimerStore, a deadline drawn between the
	/// min and max. These use 60–90 s until server data replaces them.
	/// </summary>
	private bool m_isLocked = false;
	private bool m_lockObject = false;
	private float m_lockObjectTimer = 0;
	private float m_lockObjectTimerMin = 60;
	private float m_lockObjectTimerMax = 90;
	private float m_lockObjectTimerStore = 60;
	public ParticleEffectsManager.PFX m_pfxOnLocked = ParticleEffectsManager.PFX.NONE;
	
    public Renderer GetRenderer()
    {
        return m_renderer;
    }
	
    public ObjectSnap GetSnapObj()
    {
        return m_snapObj;
    }	
  
	public void SetSnapObj(ObjectSnap a_snapObj)
    {
        m_snapObj = a_snapObj;
    }	
	
    public bool IsSetup()
    {
        return m_isSetup;
    }
	
    public ParticleEffectsSpawner GetMainPFXSpawner()
    {
        return m_mainPFXSpawner;
    }
	
    public Light GetMainLight()
    {
        return m_mainLight;
    } 	
	
    public bool IsLocked()
    {
        return m_isLocked;
    }	
	
    /// <summary>
    /// Returns true only when neither a countdown nor a lock is pending. Unlock clears both. With
    /// no PurchaseController both flags stay false, so the object counts as purchased.
    /// </summary>
    public bool IsPurchased()
    {
		if(m_isLocked)
		{
			return false;
		}
		
		if(m_lockObject)
		{
			return false;
		}
		
		return true;
    }	
	
    public virtual void Awake()
    {
		// Clamps the vehicle force factor so it is never below 1.
		if(m_objForceToVehicles < 1)
		{
			m_objForceToVehicles = 1;
		}
		
		m_originalScale = transform.localScale;
		
		if(!m_rootObj)
        {
            m_rootObj = gameObject;
        }
		
		if(!m_collider && collider)
        {
            m_collider = collider;
        }
		
		// Euler y is in the range [0, 360). Seeding both yaw accumulators with it keeps the first
		// Rotate call from snapping at once.
		m_rotationYValue = transform.rotation.eulerAngles.y;
		m_rotationYValuePrevious = m_rotationYValue;
		
		// Paired with the unsubscription in OnDestroy, so a destroyed object is not called back on
		// pack unlocks.
		if(PurchaseController.Instance)
		{
			PurchaseController.Instance.unlockPack += ProcessUnlockPack;
		}
    }

    public virtual void Start()
    {
		// Objects of owned packs, or unlocked on their own, start unlocked; the others start the
		// lock countdown.
		if(PurchaseController.Instance)
		{
			if(PurchaseController.Instance.IsPurchased(m_packID) || PurchaseController.Instance.IsObjectUnlocked(m_id))
			{
				Unlock ();
			}
			else
			{
				StartLockProcess();
			}
		}
		
		// Setup runs after the lock decision. Lock only happens later, from Update, so the
		// colliders that setup enables are only turned off if the countdown expires.
		Setup();
		
		if(m_moveOnStart)
		{
			MoveStart();
		}
		else if(m_canTraverse && m_pathStartObj)
		{
			MoveStart();	
		}
		
		// Day/night drives the light found by Start; a light that setup finds later subscribes
		// there. Removing first keeps it subscribed once.
		if(m_mainLight && WeatherSystem.Instance)
		{
			WeatherSystem.Instance.processDayNight -= ProcessDayNightFunc;
			WeatherSystem.Instance.processDayNight += ProcessDayNightFunc;
		}
			
		StartCoroutine(StartDelay());
    }	

	/// <summary>
	/// Polls once per frame until the server data is retrieved, then takes its timer range and
	/// draws a new deadline. m_lockObjectTimer is not reset, so time already counted still applies
	/// to the new deadline. Without a ServerData instance it ends at once and the defaults stay.
	/// </summary>
	private IEnumerator StartDelay()
	{
		if(!ServerData.Instance)
		{
			yield break;
		}
		while(!ServerData.Instance.m_serverDataRetrieved)
		{					
			yield return null;
		}
		
		m_lockObjectTimerMin = ServerData.Instance.m_lockObjectTimerMin;
		m_lockObjectTimerMax = ServerData.Instance.m_lockObjectTimerMax;
		m_lockObjectTimerStore = Random.Range(m_lockObjectTimerMin,m_lockObjectTimerMax);
	}
	
	private void OnDestroy()
	{
		if(m_mainLight && WeatherSystem.Instance)
		{
			WeatherSystem.Instance.processDayNight -= ProcessDayNightFunc;
		}

		if(PurchaseController.Instance)
		{
			PurchaseController.Instance.unlockPack -= ProcessUnlockPack;
		}
	}
	
	/// <summary>
	/// While the countdown runs and the object is not yet locked, this adds frame time. When the
	/// timer reaches the deadline, Lock runs once. Setting m_isLocked stops further counting, while
	/// m_lockObject stays set.
	/// </summary>
	private void Update()
	{
		if(m_lockObject)
		{
			if(!m_isLocked)
			{
				m_lockObjectTimer += Time.deltaTime;								
				
				if(m_lockObjectTimer >= m_lockObjectTimerStore)
				{
					Lock ();
				}
			}
		}	
	}
	
	/// <summary>
	/// Handler for the pack-unlock event. It unlocks only when the pack matches this object's pack.
	/// </summary>
	private void ProcessUnlockPack(PurchaseController.PackID a_packID)
	{
		if(a_packID == m_packID)
		{
			Unlock ();
		}
	}			

	/// <summary>
	/// Resets the elapsed time and draws a fresh deadline from the current range. For example, with
	/// 60–90, a draw of 72 locks after 72 s of frames.
	/// </summary>
	private void StartLockProcess()
	{
		m_lockObject = true;
		m_lockObjectTimer = 0;
		m_lockObjectTimerStore = Random.Range(m_lockObjectTimerMin,m_lockObjectTimerMax);
	}
	
	/// <summary>
	/// The effect and explosion sound play only once a renderer has been found. Both the cached
	/// collider and the component's own collider are disabled, and they may be the same object. The
	/// hierarchy is then hidden through RendererStatus.
	/// </summary>
	private void Lock()
	{
		if(m_renderer)
		{
			if(ParticleEffectsManager.Instance)
			{
				ParticleEffectsManager.Instance.SpawnPFX(m_pfxOnLocked, m_renderer.transform.position);
			}
			
			if(SoundManager.Instance)
			{
				SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXExplode, transform.position,1,1,1);
			}
		}						
		
		if(Notification.Instance)
		{
			Notification.Instance.Show("Objects you don't own have been blown up.", Notification.NotificationStatus.WARNING);
		}
		
		if(m_collider)
		{
			m_collider.enabled = false;
		}
		
		if(collider)
		{
			collider.enabled = false;
		}			
			
		if(m_rootObj)
		{
			RendererStatus(m_rootObj, false);
		}
		
		m_isLocked = true;
	}
	
	/// <summary>
	/// Reverses Lock and also cancels a pending countdown, so Update stops counting. Safe to call
	/// on an object that was never locked.
	/// </summary>
	public void Unlock()
	{
		m_lockObject = false;
		
		if(m_collider)
		{
			m_collider.enabled = true;
		}
		
		if(collider)
		{
			collider.enabled = true;
		}					
		
		if(m_rootObj)
		{
			RendererStatus(m_rootObj, true);
		}
		
		m_isLocked = false;
	}
	
	/// <summary>
	/// Walks the whole subtree depth-first. It switches the active state of each object that has a
	/// renderer and leaves objects without one as they are. Children are visited even when a
	/// deactivated parent already hides them, so a later enable restores each of them.
	/// </summary>
	private void RendererStatus(GameObject a_obj, bool a_enabled)
	{
		if(a_obj.renderer)
		{
			a_obj.SetActive(a_enabled);
		}
		
		for(int i=0; i < a_obj.transform.childCount; i++)
		{			
			RendererStatus(a_obj.transform.GetChild(i).gameObject, a_enabled);
		}
	}
	
	/// <summary>
	/// Subscribed to day/night changes. The light is on at night and off by day.
	/// </summary>
	private void ProcessDayNightFunc(bool a_isDay)
	{
		if(m_mainLight)
		{
			m_mainLight.gameObject.SetActive(!a_isDay);	
		}
	}

    /// START MOVE

    public void MoveStart()
    {
        // Refuses to start a second ProcessMove while one is running.
        if (m_moving)
        {
            return;
        }

        // A RANDOM mover marked never-random does not start at all.
        if (m_moveStatus == MoveStatus.RANDOM && m_neverRandomMove == true)
        {
            return;
        }

        // The target is chosen before the flag is set and the coroutine starts, so the first frame
        // of ProcessMove already has a goal.
        SelectGoToPos();
        m_moving = true;

        if (m_animator)
        {
            m_animator.PlayMoveAnimation(true);
        }

        // Speed is drawn once per MoveStart. Pauses zero m_moveSpeed and later restore this stored
        // value.
        m_moveSpeedStore = Random.Range(m_moveSpeedMin, m_moveSpeedMax);
        m_moveSpeed = m_moveSpeedStore;

        StartCoroutine(ProcessMove());
    }

    public void MoveStop()
    {
        m_moving = false;
    }

    private IEnumerator ProcessMove()
    {
        int stuckCounter = 0;
        int stuckCounterPassed = 0;

        // Runs one step per frame until MoveStop clears m_moving or the root object is destroyed.
        while (m_moving && m_rootObj)
        {
            Vector3 pathOffset = Vector3.zero;

            // Vehicles on a path aim to the right of the node. TransformDirection of (0.7, 0, 0)
            // has length 0.7, and multiplying it by 0.7 again gives a 0.49-unit offset along the
            // object's local x axis.
            if (m_moveStatus == MoveStatus.PATH && m_objectID == ObjectID.VEHICLE)
            {
                float roadOffset = 0.7f;
                pathOffset = transform.TransformDirection(new Vector3(roadOffset, 0, 0)) * roadOffset;
            }

            Vector3 dir = m_gotoPos + pathOffset - transform.position;

            // While a hit is being handled, movement pauses here so the impulse is not overwritten
            // by a velocity set.
            while (m_hitByObject) //allow the physics to take over
            {
                yield return null;
            }

            if (dir.magnitude > m_gotoPosThreshold)
            {
                Vector3 speed = dir.normalized * m_moveSpeed;

                bool couldBeStuck = false;

                // A step is skipped, with a warning, when any speed component is NaN.
                if (!float.IsNaN(speed.x) && !float.IsNaN(speed.y) && !float.IsNaN(speed.z))
                {
                    // With a rigidbody, the object is driven by setting its velocity. A velocity
                    // of 0.5 or less before the set counts as possibly stuck. The facing turns
                    // toward the target and is then flattened to yaw only.
                    if (m_rootObj.rigidbody)
                    {
                        if (m_rootObj.rigidbody)
                        {
                            if (m_rootObj.rigidbody.velocity.magnitude <= 0.5f)
                            {
                                couldBeStuck = true;
                            }
                        }

                        m_rootObj.rigidbody.velocity = speed;
                        transform.forward = Vector3.Lerp(transform.forward, dir.normalized, m_moveRotSpeed * Time.deltaTime);
                        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                    }
                    else
                    {
                        // Without a rigidbody, the transform is moved directly. Moving less than
                        // 0.005 units since the previous frame counts as possibly stuck.
                        if (m_collider || collider) //if collider is disabled and moved the objects will become stuck.
                        {
                            Debug.LogWarning("has collider, should not be using this code to move!");
                        }

                        transform.position = transform.position + speed * Time.deltaTime;
                        transform.forward = Vector3.Lerp(transform.forward, dir.normalized, m_moveRotSpeed * Time.deltaTime);
                        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);

                        Vector3 dist = m_previousMovePos - transform.position;

                        if (dist.magnitude < 0.005f)
                        {
                            couldBeStuck = true;
                        }
                    }															
				}
				else
				{
					Debug.LogWarning("NaN ... why?");
				}

                // More than 30 possibly-stuck frames, that is from the 31st, trigger a pause with
                // the still animation and a random delay. SelectGoToPos(true) then picks an escape
                // target.
                if (couldBeStuck)
                {
                    stuckCounter++;

                    if (stuckCounter > 30)
                    {
                        if (m_animator)
                        {
                            m_animator.PlayStillAnimation(true);
                        }

                        m_moveSpeed = 0;

                        yield return new WaitForSeconds(Random.Range(m_moveDelayMin, m_moveDelayMax));

                        SelectGoToPos(true);

                        stuckCounter = 0;
                        stuckCounterPassed = 0;
                    }
                }
                else
                {
                    // Frames that are not stuck are counted too. After 401 of them both counters
                    // reset, so stuck frames spread over a long walk do not add up. For example,
                    // 20 stuck frames followed by 401 free ones go back to zero.
                    stuckCounterPassed++;

                    if (stuckCounterPassed > 400)
                    {
                        stuckCounter = 0;
                        stuckCounterPassed = 0;
                    }
                }

                m_previousMovePos = transform.position;
            }
            else
            {
                // Target reached. RANDOM pauses with speed 0 and the still animation, then picks a
                // new point, and SelectGoToPos restores the speed. PATH waits without changing
                // speed or animation, then advances to the next node. NONE does nothing and keeps
                // checking each frame.
                switch (m_moveStatus)
                {
                    case MoveStatus.RANDOM:

                        if (m_animator)
                        {
                            m_animator.PlayStillAnimation(true);
                        }

                        m_moveSpeed = 0;

                        yield return new WaitForSeconds(Random.Range(m_moveDelayMin, m_moveDelayMax));

                        SelectGoToPos();
                        break;
                    case MoveStatus.PATH:

                        yield return new WaitForSeconds(Random.Range(m_moveDelayMin, m_moveDelayMax));

                        SelectGoToPos();
                        break;
                }
            }

            // Each loop step takes one frame.
            yield return null;
        }
    }
	
	/// <summary>
	/// Picks m_gotoPos. With no GameController the target stays unchanged. The stuck escape applies
	/// only to RANDOM. A stuck PATH mover falls through to the normal path logic and so advances a
	/// node.
	/// </summary>
	private void SelectGoToPos(bool a_isStuck = false)
	{
		if(!GameController.Instance)
		{
			return;
		}
		
		float groundValue = GameController.Instance.m_groundValue;

        if (a_isStuck && m_moveStatus == MoveStatus.RANDOM)
        {
            // Integer Random.Range excludes the maximum, so this is 0 or 1, each with even odds.
            int escapeType = Random.Range(0,2);

            if (escapeType == 0)
            {
                Vector3 dist = m_gotoPos - transform.position;

                // Stuck escape, option 1: this reflects the offset to the target and scales it by
                // 10, then jitters it by 5 units, from the object's own position. For example, an
                // offset of (1,0,2) gives about the position plus (-10,0,-20) ±5.
                m_gotoPos = transform.position + dist * -10f;
                m_gotoPos.x = Random.Range(m_gotoPos.x - 5f, m_gotoPos.x + 5f);
                m_gotoPos.z = Random.Range(m_gotoPos.z - 5f, m_gotoPos.z + 5f);
            }
            else
            {
                // Random point within the walkable ground collider's extents less a 2-unit margin,
                // measured from the world origin. For example, extents of (20, 1, 15) give x in
                // [-18, 18] and z in [-13, 13]. Y keeps the extent value 1 unless m_moveToGround
                // replaces it.
                if (GameController.Instance && GameController.Instance.m_groundWalkable.collider)
                {
                    m_gotoPos = GameController.Instance.m_groundWalkable.collider.bounds.extents;
                    m_gotoPos.x -= 2f;
                    m_gotoPos.z -= 2f;
                    m_gotoPos.x = Random.Range(-m_gotoPos.x, m_gotoPos.x);
                    m_gotoPos.z = Random.Range(-m_gotoPos.z, m_gotoPos.z);
                }
            }

            // Restores the speed that ProcessMove zeroed before the escape pause.
            m_moveSpeed = m_moveSpeedStore;

            if (m_animator)
            {
                m_animator.PlayMoveAnimation(true);
            }

            if (m_moveToGround)
            {
                m_gotoPos.y = groundValue;
            }

            return;
        }
			
		switch(m_moveStatus)
		{
			case MoveStatus.RANDOM:
												
												
				// Without a walkable ground collider, the target, speed and animation are all left
				// as they were.
				if(GameController.Instance && GameController.Instance.m_groundWalkable.collider)
				{
					m_gotoPos = GameController.Instance.m_groundWalkable.collider.bounds.extents;
					m_gotoPos.x -= 2f;
					m_gotoPos.z -= 2f;					
					m_gotoPos.x = Random.Range(-m_gotoPos.x,m_gotoPos.x);
					m_gotoPos.z = Random.Range(-m_gotoPos.z,m_gotoPos.z);
					m_moveSpeed = m_moveSpeedStore;
					
					if(m_animator)
					{
						m_animator.PlayMoveAnimation(true);
					}										
				}
										
				break;
			// There are three cases. On the first call the mover heads to its start node. On later
			// calls the current node becomes the start and DeterminePathObj picks the next node.
			// If DeterminePathObj finds no exit, m_pathObj and so the target stay the same, and
			// the mover waits at that node again. With no nodes at all, the mover takes the
			// scene's first path node.
			case MoveStatus.PATH:
												
				if(!m_pathObj && m_pathStartObj)
				{
					m_pathObj = m_pathStartObj;
					m_gotoPos = m_pathObj.transform.position;
					m_moveSpeed = m_moveSpeedStore;
					
					if(m_animator)
					{
						m_animator.PlayMoveAnimation(false);
					}
				}
				else if(m_pathObj)
				{					
					m_pathStartObj = m_pathObj;
					
					DeterminePathObj();
					
					m_gotoPos = m_pathObj.transform.position;
					m_moveSpeed = m_moveSpeedStore;
					
					if(m_animator)
					{
						m_animator.PlayMoveAnimation(false);
					}
				}
				else if(GameController.Instance.GetFirstPathObj())
				{
					// Only m_pathStartObj is set here, so the next call takes the first branch and
					// makes it the current node.
					m_pathStartObj = GameController.Instance.GetFirstPathObj();
					m_gotoPos = GameController.Instance.GetFirstPathObj().transform.position;					
					m_moveSpeed = m_moveSpeedStore;
					
					if(m_animator)
					{
						m_animator.PlayMoveAnimation(false);
					}
				}
				else
				{
					// With no path available, the mover stands still with speed 0 until a later
					// call finds one.
					if(m_animator)
					{
						m_animator.PlayStillAnimation(true);
					}
					
					m_moveSpeed = 0f;
				}
				
				break;						
		}
		
		if(m_moveToGround)
		{
			m_gotoPos.y = groundValue;
		}
	}
	
    /// <summary>
    /// A null node is ignored. m_pathObj is not cleared, so an object that has already walked a
    /// path keeps going from its current node rather than from a_pathObj. If it is already moving,
    /// MoveStart returns but the status change still applies.
    /// </summary>
    public void SetMoveToPath(ObjectSnap a_pathObj)
    {
        if (a_pathObj)
        {
			m_pathStartObj = a_pathObj;
            m_moveStatus = MoveStatus.PATH;
            MoveStart();
        }
    }

    public void SetMoveRandom()
    {
        m_moveStatus = MoveStatus.RANDOM;
        MoveStart();
    }

    /// <summary>
    /// Tries the exits of the current node in a random order without repeats, using a list of
    /// unused indices. Each exit not already in the store is added to it. The first exit joined to
    /// another node's child moves the mover to that node, and that child is stored too, so the
    /// mover will not come back through it. If no exit leads on, the store is cleared so every exit
    /// is allowed again on the next try.
    /// </summary>
    private void DeterminePathObj()
    {
		if(m_pathObj)
		{
			bool removePath = true;
			ArrayList availablePaths = new ArrayList(m_pathObj.m_snapObjects.Length);

			for(int i=0; i < m_pathObj.m_snapObjects.Length; i++)
			{
				availablePaths.Add(i);
			}

			for(int i=0; i < m_pathObj.m_snapObjects.Length; i++)
			{
				int randIndex = Random.Range(0,availablePaths.Count);
				int objIndex = (int)availablePaths[randIndex];

				if(availablePaths.Count > 0)
				{
					availablePaths.RemoveAt(randIndex);
				}

				ObjectSnapChild snapObj = m_pathObj.m_snapObjects[objIndex];

				bool snapObjAlreadyUsed = false;

				for(int j=0; j < m_pathObjStore.Count; j++)
				{
					ObjectSnapChild snapObjStore = m_pathObjStore[j] as ObjectSnapChild;

					// An already-used exit is skipped.
					if(snapObjStore == snapObj) //same path, try another
					{
						snapObjAlreadyUsed = true;
						break;
					}
				}

				if(!snapObjAlreadyUsed)
				{
					m_pathObjStore.Add(snapObj); //so the object wont move back the way it came

					if(snapObj.m_attachedToChild && snapObj.m_attachedToChild.m_snapParent)
					{							
						m_pathObjStore.Add(snapObj.m_attachedToChild);
						m_pathObj = snapObj.m_attachedToChild.m_snapParent;
						removePath = false;
						break;
					}
				}
			}

			if(removePath)
			{
				m_pathObjStore.Clear();
			}
		}
    }
	
	/// <summary>
	/// Depth-first search for a child named MainLight. Descent stops once a light is cached. A
	/// MainLight object without a Light component ends that branch without setting anything. A
	/// light found at night is switched on at once.
	/// </summary>
	private void FindMainLight(GameObject a_obj)
	{
		if(a_obj.name != "MainLight")
		{
			for(int i=0; i < a_obj.transform.childCount; i++)
			{
				if(!m_mainLight)
				{
					FindMainLight(a_obj.transform.GetChild(i).gameObject);
				}
			}
		}
		else
		{
			if(a_obj.GetComponent<Light>())
			{
				m_mainLight = a_obj.GetComponent<Light>();
				
				if(WeatherSystem.Instance && WeatherSystem.Instance.GetTimeOfDayStatus() == WeatherSystem.TimeOfDay.NIGHT)
				{
					m_mainLight.gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Depth-first search that keeps the first ParticleEffectsSpawner found, the root itself
	/// included. Once one is cached, no further children are searched.
	/// </summary>
	protected void FindPFXSpawners(GameObject a_obj)
    {
        if (!a_obj.GetComponent<ParticleEffectsSpawner>())
        {
            for (int i = 0; i < a_obj.transform.childCount; i++)
            {
                if (!m_mainPFXSpawner)
                {
                    FindPFXSpawners(a_obj.transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            m_mainPFXSpawner = a_obj.GetComponent<ParticleEffectsSpawner>();
        }
    }

    /// <summary>
    /// Searches only when no renderer is cached yet. To pick up a different renderer, the cached
    /// one must be cleared first.
    /// </summary>
    public void FindRenderer()
    {
        if (!m_renderer)
        {
            FindRenderer(gameObject);
        }
    }
	
    /// <summary>
    /// The same first-match depth-first search as the other Find methods. A renderer on the object
    /// itself wins over any in its children.
    /// </summary>
    private void FindRenderer(GameObject a_obj)
    {
        if (!a_obj.renderer)
        {
            for (int i = 0; i < a_obj.transform.childCount; i++)
            {
                if (!m_renderer)
                {
                    FindRenderer(a_obj.transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            m_renderer = a_obj.renderer;
        }
    }		
	
    private void FindSnapObject(GameObject a_obj)
    {
        if (!a_obj.GetComponent<ObjectSnap>())
        {
            for (int i = 0; i < a_obj.transform.childCount; i++)
            {
                if (!m_snapObj)
                {
                    FindSnapObject(a_obj.transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            m_snapObj = a_obj.GetComponent<ObjectSnap>();
        }
    }

    private void FindAnimator(GameObject a_obj)
    {
        if (!a_obj.GetComponent<AnimationBase>())
        {
            for (int i = 0; i < a_obj.transform.childCount; i++)
            {
                if (!m_animator)
                {
                    FindAnimator(a_obj.transform.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            m_animator = a_obj.GetComponent<AnimationBase>();
        }
    }

    /// END THINGS TO DO ON START

    /// START SETUP
    public virtual void Setup()
    {
        if (!m_processingSetup)
        {
            m_processingSetup = true;
            StartCoroutine(ProcessSetup());
        }
    }

    private IEnumerator ProcessSetup()
    {
        if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
        {
            print("ProcessSetup() ->START");
        }

        // CalculateMass runs before SetupRigidbody, which copies m_onRigidbodyMass onto the body.
        if (GameController.Instance && m_useDefaultMass)
        {
            GameController.Instance.CalculateMass(this);
        }
		
        if(m_onStartSpawnRigidybody)
        {
            AddRigidbody();
        }

        SetupRigidbody();

        if (m_objectToSpawn)
        {
            // At scene start, with spawning disabled for that moment, nothing is spawned. Instead
            // the existing snap object is found and pointed back at the root's ObjectBase.
            if (GameController.Instance && GameController.Instance.IsStartOfScene() &&
                m_spawnOnStartOfScene == false)
            {
                if (m_rootObj)
                {
                    FindSnapObject(m_rootObj);

                    if (m_snapObj && m_rootObj.GetComponent<ObjectBase>())
                    {
                        m_snapObj.m_rootObj = m_rootObj.GetComponent<ObjectBase>();
                    }
                }

                if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
                {
                    print("no spawn On Start Of Scene");
                }
            }
            else
            {
                if (transform.childCount > 0 &&
                    m_clearChildrenOnSpawn)
                {
                    // Destroy is deferred to the end of the frame, so childCount does not drop
                    // during this loop and every child gets destroyed. The wait below lets them
                    // actually disappear before spawning.
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        Destroy(transform.GetChild(i).gameObject);
                    }						
                }
                
                if(ConstantObj.Instance && ConstantObj.Instance.m_debug)
                {
                    print("kill c");
                }
				
                // Children that are kept (m_clearChildrenOnSpawn off) are not waited for.
                while (m_clearChildrenOnSpawn && transform.childCount > 0)
                {
                    yield return null;
                }
				
                if(ConstantObj.Instance && ConstantObj.Instance.m_debug)
                {
                    print("no c's check");
                }

                for (int i = 0; i < m_objectToSpawnAmount; i++)
                {
                    Vector3 pos = transform.position;

                    // A random position within this collider's horizontal extents around the
                    // object. Y stays at the object's height.
                    if (m_objectToSpawnRandomPos && m_collider)
                    {
                        pos = pos + new Vector3(Random.Range(-m_collider.bounds.extents.x, m_collider.bounds.extents.x), 0,
                                        Random.Range(-m_collider.bounds.extents.z, m_collider.bounds.extents.z));
                    }

                    GameObject obj = Instantiate(m_objectToSpawn, pos,
                                                    transform.rotation) as GameObject;

                    // After parenting, each instance takes the prefab's local rotation and unit
                    // local scale. The offset is added in the parent's local space.
                    obj.transform.parent = transform;
					
                    obj.transform.localRotation = m_objectToSpawn.transform.localRotation;
					
                    obj.transform.localScale = Vector3.one;

                    obj.transform.localPosition = m_objectToSpawnPosOffset + obj.transform.localPosition;

                    if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
                    {
                        print("spawn " + i);
                    }
                }

                if (m_objectToSpawnAmount > 0)
                {
                    if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
                    {
                        print("c count == to spawn count check");
                    }

                    // Waits until the child count reaches the requested amount before setup goes
                    // on.
                    while (transform.childCount < m_objectToSpawnAmount)
                    {
                        yield return null;
                    }

                    if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
                    {
                        print("c count == to spawn count check passed");
                    }
                }
            }
        }

        if (m_collider)
        {
            m_collider.enabled = true;
        }

        if (collider)
        {
            collider.enabled = true;
        }

        if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
        {
            print("about to check for renderer");
        }

        // Polls every 0.5 s until a renderer appears in the hierarchy. Until then the coroutine
        // does not finish and IsSetup stays false.
        while (!m_renderer)
        {
            if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
            {
                print(gameObject.name + " checking... for renderer");
            }

            FindRenderer(this.gameObject);

            if (!m_renderer)
            {
                yield return new WaitForSeconds(0.5f);
            }							
        }
		
	   if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
        {
            print("found renderer");
        }

        if (!m_animator)
        {
            FindAnimator(this.gameObject);
        }
		
		if (!m_mainLight)
        {
            FindMainLight(this.gameObject);

            // Removing before adding keeps a single subscription even if Start already subscribed
            // this handler.
            if (m_mainLight && WeatherSystem.Instance)
            {
                WeatherSystem.Instance.processDayNight -= ProcessDayNightFunc;
                WeatherSystem.Instance.processDayNight += ProcessDayNightFunc;
            }
        }

        m_isSetup = true;
        m_processingSetup = false;

        if (ConstantObj.Instance && ConstantObj.Instance.m_debug)
        {
            print("ProcessSetup() ->FINISH");
        }

        yield return null;
    }

    public void Refresh()
    {
        StartCoroutine(ProcessRefresh());
    }

    /// <summary>
    /// Fills only the cached references that are still missing. Unlike Setup, it does no spawning,
    /// rigidbody work or light lookup.
    /// </summary>
    private IEnumerator ProcessRefresh()
    {
        if (!m_rootObj)
        {
            m_rootObj = gameObject;
        }

        if (!m_collider && collider)
        {
            m_collider = collider;
        }

        if(!m_animator)
        {
            FindAnimator(this.gameObject);
        }

        if (!m_snapObj && m_rootObj)
        {
            FindSnapObject(m_rootObj);
        }

        if (!m_renderer)
        {
            FindRenderer(this.gameObject);
        }

        yield return null;
    }

    public virtual void Kill()
    {
        // Unity's overloaded equality makes this false for an already destroyed component or
        // object.
        if (this && this.gameObject)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Hands removal to GameController rather than destroying the object here.
    /// </summary>
    public void RegisterKill()
    {
        if (GameController.Instance)
        {
            GameController.Instance.DestroyObj(this);
        }
    }

    public void StopVelocity()
    {
        // Acts on the root's rigidbody. It assumes m_rootObj is set, which Awake ensures.
        if (m_rootObj.rigidbody)
        {
            m_rootObj.rigidbody.velocity = Vector3.zero;
            m_rootObj.rigidbody.angularVelocity = Vector3.zero;
        }
    }

    public void ResetMaterial()
    {
        // Nothing is restored until SaveMaterial has captured a material.
        if (m_renderer && m_selectedObjectMaterialPrevious)
        {
            m_renderer.material = m_selectedObjectMaterialPrevious;
        }
    }

    public void SaveMaterial()
    {
        if (m_renderer)
        {
            // Renderer.material returns the renderer's own material instance, and that instance is
            // what is stored.
            m_selectedObjectMaterialPrevious = m_renderer.material;
        }
    }

    /// <summary>
    /// Passing false keeps an earlier saved material. For example, ChangeMaterial(a) and then
    /// ChangeMaterial(b, false) still lets ResetMaterial restore the original.
    /// </summary>
    public void ChangeMaterial(Material a_material, bool a_savePreviousMaterial = true)
    {
        if (a_savePreviousMaterial)
        {
            SaveMaterial();
        }

        if (m_renderer)
        {
            m_renderer.material = a_material;
        }
    }

    public Texture GetMaterialTexture()
    {
        if (m_renderer)
        {
            return m_renderer.material.mainTexture;
        }

        return null;
    }

    public void Gravity(bool a_enabled)
    {
        if (m_rootObj.rigidbody)
        {
            m_rootObj.rigidbody.useGravity = a_enabled;
        }
    }

    public Rigidbody GetRigidbody()
    {
        if (m_rootObj.rigidbody)
        {
            return m_rootObj.rigidbody;
        }

        return null;
    }

    public void AddRigidbody()
    {
        if (m_rootObj && !m_rootObj.rigidbody)
        {
            m_rootObj.AddComponent<Rigidbody>();
        }

        // Configuration runs whether or not a body was just added, so an existing body is also
        // brought in line with the settings.
        SetupRigidbody();
    }

    /// <summary>
    /// Maps the three per-axis lock flags for position and for rotation onto the matching freeze
    /// flags, covering all seven non-empty combinations of each. The two results are combined. For
    /// example, locking position X and rotation Y gives FreezePositionX | FreezeRotationY.
    /// </summary>
    public void SetupRigidbody()
    {
        if (m_rootObj && m_rootObj.rigidbody)
        {
            m_rootObj.rigidbody.mass = m_onRigidbodyMass;
            m_rootObj.rigidbody.useGravity = m_onRigidbodyUseGravity;
            m_rootObj.rigidbody.isKinematic = m_onRigidbodyIsKinematic;

            RigidbodyConstraints constraintPos = RigidbodyConstraints.None;

            if (m_onRigidbodyLockPosX && m_onRigidbodyLockPosY && m_onRigidbodyLockPosZ)
            {
                constraintPos = RigidbodyConstraints.FreezePosition;
            }
            else if (m_onRigidbodyLockPosX && m_onRigidbodyLockPosY)
            {
                constraintPos = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
            }
            else if (m_onRigidbodyLockPosX && m_onRigidbodyLockPosZ)
            {
                constraintPos = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            }
            else if (m_onRigidbodyLockPosY && m_onRigidbodyLockPosZ)
            {
                constraintPos = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
            }
            else if (m_onRigidbodyLockPosX)
            {
                constraintPos = RigidbodyConstraints.FreezePositionX;
            }
            else if (m_onRigidbodyLockPosY)
            {
                constraintPos = RigidbodyConstraints.FreezePositionY;
            }
            else if (m_onRigidbodyLockPosZ)
            {
                constraintPos = RigidbodyConstraints.FreezePositionZ;
            }

            RigidbodyConstraints constraintRot = RigidbodyConstraints.None;

            if (m_onRigidbodyLockRotX && m_onRigidbodyLockRotY && m_onRigidbodyLockRotZ)
            {
                constraintRot = RigidbodyConstraints.FreezeRotation;
            }
            else if (m_onRigidbodyLockRotX && m_onRigidbodyLockRotY)
            {
                constraintRot = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            }
            else if (m_onRigidbodyLockRotX && m_onRigidbodyLockRotZ)
            {
                constraintRot = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            }
            else if (m_onRigidbodyLockRotY && m_onRigidbodyLockRotZ)
            {
                constraintRot = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            }
            else if (m_onRigidbodyLockRotX)
            {
                constraintRot = RigidbodyConstraints.FreezeRotationX;
            }
            else if (m_onRigidbodyLockRotY)
            {
                constraintRot = RigidbodyConstraints.FreezeRotationY;
            }
            else if (m_onRigidbodyLockRotZ)
            {
                constraintRot = RigidbodyConstraints.FreezeRotationZ;
            }

            m_rootObj.rigidbody.constraints = constraintPos | constraintRot;
        }
    }

    public void RemoveRigidbody()
    {
        if (m_rootObj && m_rootObj.rigidbody)
        {
            if (m_neverRemoveRigidybody)
            {
                return;
            }
            // Destroy is deferred, so the body still exists until the end of the frame.
            Destroy(m_rootObj.rigidbody);
        }
    }

    public void RemoveCollider()
    {
        // Removes at most one collider, preferring the cached one.
        if (m_collider)
        {
            Destroy(m_collider);
        }
        else if (collider)
        {
            Destroy(collider);
        }
    }

    /// <summary>
    /// Sets yaw to 90 and resynchronises both accumulators, so the next snapped Rotate starts from
    /// the new angle.
    /// </summary>
    public void ResetRotation()
    {
        transform.rotation = Quaternion.Euler(0, 90, 0);
        m_rotationYValue = transform.eulerAngles.y;
        m_rotationYValuePrevious = m_rotationYValue;
    }

    /// <summary>
    /// Accumulates a_deltaPos.y scaled by 3 × snap / 360. With a 45° snap and a delta of 10, each
    /// call adds 3.75, and the 13th call reaches 48.75 &gt; 45, turning the object by 45°. The
    /// previous value is then set to the accumulated value, not advanced by exactly one step. Free
    /// rotation applies the full delta when snapping is off or the step is 0.
    /// </summary>
    public void Rotate(Vector3 a_deltaPos)
    {
        m_rotationYValue += a_deltaPos.y * (3f * (m_rotationDegreeToSnap / 360f));

        if (GameController.Instance && !GameController.Instance.GetSnapRotate())
        {
            transform.Rotate(a_deltaPos);
        }
        else if (m_rotationDegreeToSnap == 0)
        {
            transform.Rotate(a_deltaPos);
        }
        else
        {
            if (m_rotationYValue < m_rotationYValuePrevious - m_rotationDegreeToSnap)
            {
                transform.Rotate(0, -(m_rotationDegreeToSnap), 0);

                m_rotationYValuePrevious = m_rotationYValue;
            }
            else if (m_rotationYValue > m_rotationYValuePrevious + m_rotationDegreeToSnap)
            {
                transform.Rotate(0, (m_rotationDegreeToSnap), 0);

                m_rotationYValuePrevious = m_rotationYValue;
            }
        }
    }

    public void RandomRotate()
    {
        if (!m_randomRotationEnabled)
        {
            return;
        }

        if (m_rootObj)
        {
            // Adds a random yaw to the root's current rotation rather than setting an absolute
            // angle.
            m_rootObj.transform.Rotate(0, Random.Range(0f, 360f), 0);
        }
    }

    /// <summary>
    /// Adds a_scale × 0.005 to every axis. For example, a_scale 10 adds 0.05. Any result at or
    /// below 0.15 on an axis is rejected, and the scale stays unchanged.
    /// </summary>
    public void Scale(float a_scale)
    {
        Vector3 scale = transform.localScale;

        scale = scale + a_scale * 0.005f * Vector3.one;

        float limit = 0.15f;

        if (scale.x > limit && scale.y > limit && scale.z > limit)
        {
            transform.localScale = scale;
        }
    }

    /// <summary>
    /// Float Random.Range includes both ends. With original scale 1 and a draw of 1.2, the root
    /// gets 1.2. With false, the current local scale of this transform is multiplied instead, so
    /// repeated calls compound.
    /// </summary>
    public void RandomScale(bool a_useOriginalScale = false)
    {
        if (!m_randomScaleEnabled)
        {
            return;
        }

        float scale = Random.Range(m_randomScaleMin, m_randomScaleMax);

        if (m_rootObj)
        {
            if (a_useOriginalScale)
            {
                m_rootObj.transform.localScale = m_originalScale * scale;
            }
            else
            {
                m_rootObj.transform.localScale = transform.localScale * scale;
            }
        }
    }
    /// END OF SCALE

    /// START OF DESTRUCTION
    public void ProcessDestruction(ObjectBase a_objectHitBy, Vector3 a_hitPoint)
    {
        // Only one destruction run per object at a time. Surrounding-object chain reactions
        // therefore end at objects already being processed.
        if (m_rootObj && !m_processingDestruction)
        {
            m_processingDestruction = true;
            StartCoroutine(ProcessingDestruction(a_objectHitBy, a_hitPoint));
        }
    }

    private IEnumerator ProcessingDestruction(ObjectBase a_objectHitBy, Vector3 a_hitPoint)
    {
        // A body is added before forces are applied, so objects without one can still be knocked
        // about.
        if (!m_rootObj.rigidbody)
        {
            AddRigidbody();
        }

        if (m_rootObj.rigidbody)
        {
			if(m_objectID == ObjectID.DELIVERY)
			{
				yield break;
			}
			
            // Points from the hitter to this object. It is used as the push direction.
            Vector3 dir = m_rootObj.transform.position - a_objectHitBy.transform.position;

            if (GameController.Instance && m_tryToHitSurroundingObjsOnHit)
            {
                // Every ObjectBase on the editable layers within the radius is hit in turn, with
                // this object as the hitter. This object's own collider is usually inside the
                // sphere, and that call returns at once because the flag is already set. The main
                // vehicle is told about the collision instead, unless it caused this hit.
                Collider[] colliderHit =
                    Physics.OverlapSphere(m_rootObj.transform.position, m_tryToHitSurroundingObjsRadius,
                                            GameController.Instance.m_editObjectsLayerMask);

                for (int i = 0; i < colliderHit.Length; i++)
                {
                    ObjectBase hitSurroundingObj = 
                        colliderHit[i].transform.GetComponent<ObjectBase>();

                    if(hitSurroundingObj)
                    {
                        if (hitSurroundingObj.m_objectID != ObjectID.MAIN_VEHICLE)
                        {
                            hitSurroundingObj.ProcessDestruction(this, m_rootObj.transform.position);
                        }
                        else
                        {
                            if (hitSurroundingObj.GetComponent<ObjectVehicle>())
                            {
                                ObjectVehicle vehicle = hitSurroundingObj.GetComponent<ObjectVehicle>();

                                if (a_objectHitBy != vehicle)
                                {
                                    vehicle.DetermineCollision(this, m_rootObj.transform.position);
                                }
                            }
                        }
                    }
                }
            }

            // The main vehicle pushes with the normalized direction, its y doubled, times twice
            // the vehicle speed. For example, a direction of (0.6, 0, 0.8) at speed 5 gives an
            // impulse of (6, 0, 8).
            if (a_objectHitBy.m_objectID == ObjectID.MAIN_VEHICLE)
            {
                if (a_objectHitBy.GetComponent<ObjectVehicle>())
                {
                    ObjectVehicle vehicle = a_objectHitBy.GetComponent<ObjectVehicle>();

                    dir = dir.normalized;
                    dir.y = dir.y * 2f;

                    m_rootObj.rigidbody.AddForce(dir * vehicle.GetSpeed() * 2f, ForceMode.Impulse);
                }
            }
            else
            {
                // The force falls off with distance inside the radius. At radius 1, a distance of
                // 0.25 gives 0.75. Distances at or beyond the radius give ≤ 0, which is treated as
                // full force 1.
                float distRatio = 1f - dir.magnitude / m_tryToHitSurroundingObjsRadius;

                if (distRatio <= 0f)
                {
                    distRatio = 1f;
                }

				float force = a_objectHitBy.m_objForceToObjs * distRatio;

                dir = dir.normalized;
                dir.y = dir.y * 2f;

                m_rootObj.rigidbody.AddForce(dir * force, ForceMode.Impulse);
            }

            // From here movement yields to physics until ProcessPhysicsCleanup clears the flag.
            m_hitByObject = true;

            Vector3 hitPos = a_hitPoint;
			
			if(!m_pfxOnHitUseHitPoint)
			{
				hitPos = m_rootObj.transform.position;
			}
						
			bool playOnHitPFX = true;
			
			// A destroying hit uses the contact point for its effect, whatever
			// m_pfxOnHitUseHitPoint says. It optionally drops the effect to just above the ground,
			// plays the destroy sound, registers the kill and ends the run.
			if (m_destroyOnHit == true)
            {
                if (ParticleEffectsManager.Instance && GameController.Instance)
                {
                    hitPos = a_hitPoint;
					
					if(m_pfxOnDestroyToGround)
					{
						hitPos.y = GameController.Instance.m_groundValue + 0.01f;
					}
					
                    ParticleEffectsManager.Instance.SpawnPFX(m_pfxOnDestroy, hitPos);
                }
								
				playOnHitPFX = false;				
				
                if (SoundManager.Instance)
                {
                    SoundManager.Instance.PlayClipAtPoint(m_sFXDestroyObj, hitPos);
                }

                RegisterKill();

                yield break;
            }
			else
			{				
				// Moving vehicles and characters stop. After cleanup, characters start moving
				// again and vehicles are removed.
				if(m_objectID == ObjectID.VEHICLE)
				{
					MoveStop();
				}
				else if(m_objectID == ObjectID.CHARACTER)
				{
					MoveStop ();
				}
					
                if (m_isFirstHit == true && m_pfxOnFirstHitEnabled)
                {
                    if (playOnHitPFX && ParticleEffectsManager.Instance && GameController.Instance)
                    { 						
                        ParticleEffectsManager.Instance.SpawnPFX(m_pfxOnFirstHit, hitPos);
                    }
					
                    if (SoundManager.Instance)
                    {
                        SoundManager.Instance.PlayClipAtPoint(m_sFXFirstHitObj, hitPos);
                    }
					
                    m_isFirstHit = false;
                }
				
                if (playOnHitPFX && ParticleEffectsManager.Instance && GameController.Instance)
                {
                    ParticleEffectsManager.Instance.SpawnPFX(m_pfxOnHit, hitPos);
                }
				
                if (SoundManager.Instance)
                {
                    SoundManager.Instance.PlayClipAtPoint(m_sFXHitObj, hitPos);
                }

				// Cleanup settles the body in the background. A 0.1 s wait keeps new hits out
				// briefly before the flag is released.
				StartPhysicsCleanup();
				
                yield return new WaitForSeconds(0.1f);

                m_processingDestruction = false;
			}
        }

        yield return null;
    }
    /// END OF DESTRUCTION

    /// START SNAPING
    public void TrySnap()
    {
        Move(transform.position);
    }

    /// <summary>
    /// When the snap object has both a target child and a source child, the position jumps so the
    /// two line up. The selection is cleared and a small random lift of 0.001–0.005 is added.
    /// Otherwise y keeps the current height unless a_updatePosY is true.
    /// </summary>
    public void Move(Vector3 a_pos, bool a_updatePosY = false)
    {
        if (m_snapObj)
        {
            ObjectSnapChild snapToObj = m_snapObj.GetSnapToObject();
            ObjectSnapChild snapFromObj = m_snapObj.GetSnapFromObject();

            if (snapToObj && snapFromObj)
            {
                a_pos = snapToObj.transform.position + snapFromObj.m_dirFromParent;
				
                if (GameController.Instance)
                {
                    GameController.Instance.SetSelectedObject(null);
                }

                a_pos.y = a_pos.y + Random.Range(0.001f, 0.005f);
                a_updatePosY = true;
            }
        }

        if (!a_updatePosY)
        {
            a_pos.y = transform.position.y;
        }

        transform.position = a_pos;
    }

    public void EnableSnapObj()
    {
        if (m_snapObj)
        {
            m_snapObj.EnableFindingASnap(0.3f);
        }
    }

    public void DisableSnapObj()
    {
        if (m_snapObj)
        {
            m_snapObj.DisableFindingASnap();
        }
    }
    /// END SNAPPING

    /// START PHYSICS
    public void StartPhysicsCleanup()
    {
        // Unity's overloaded check skips a component that has already been destroyed.
        if (this)
        {
            if (!m_processingPhysicsCleanup)
            {
                m_processingPhysicsCleanup = true;
                StartCoroutine(ProcessPhysicsCleanup());
            }
        }
    }

    /// <summary>
    /// Waits 0.5 s, then up to six further 2 s waits while the body is awake, since count runs from
    /// 0 to 5. The most this takes is 12.5 s. After that, vehicles are destroyed with effects,
    /// characters resume moving, and the rigidbody is removed unless kept. Without a rigidbody on
    /// this object, only the hit flag is cleared.
    /// </summary>
    private IEnumerator ProcessPhysicsCleanup()
    {
        yield return new WaitForSeconds(0.5f); //wait for physics to be applied

        if (!rigidbody)
        {
            m_hitByObject = false;

            yield break;
        }

        int count = 0;
        int countMax = 5;

        while (!rigidbody.IsSleeping() && count <= countMax)
        {
            yield return new WaitForSeconds(2f);

            count++;
        }

        if (m_objectID == ObjectID.VEHICLE)
        {
            if (ParticleEffectsManager.Instance && GameController.Instance)
            {
                Vector3 spawnPos = transform.position;
				
				if(m_pfxOnDestroyToGround)
				{
					spawnPos.y = GameController.Instance.m_groundValue + 0.01f;
				}
				
                ParticleEffectsManager.Instance.SpawnPFX(m_pfxOnDestroy, spawnPos);
				
                if (SoundManager.Instance)
                {
                    SoundManager.Instance.PlayClipAtPoint(m_sFXDestroyObj, spawnPos);
                }					
            }

            RegisterKill();
        }
        else if (m_objectID == ObjectID.CHARACTER)
        {
            // MoveStart runs while m_hitByObject is still set. The new loop waits until the flag
            // is cleared a few lines below.
            MoveStart();
        }

        RemoveRigidbody();

        m_hitByObject = false;

        m_processingPhysicsCleanup = false;
    }
    /// END PHYSICS

    public virtual void OnCollisionEnter(Collision a_collision)
    {		
        if (a_collision.transform.GetComponent<ObjectVehicle>())
        {
            ObjectVehicle vehicle = a_collision.transform.GetComponent<ObjectVehicle>();

            if (vehicle.CanCrash())
            {
                return;
            }

            if (a_collision.contacts.Length > 0)
            {
                ProcessDestruction(vehicle, a_collision.contacts[0].point);
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Plays the placement clip at the root's position.
    /// </summary>
    public virtual void TapObject()
    {
        if (SoundManager.Instance && m_rootObj)
        {
            SoundManager.Instance.PlayClipAtPoint(m_sFXPlaceObj, m_rootObj.transform.position);
        }
    }

    /// OUTPUT FOR THINGS
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, m_tryToHitSurroundingObjsRadius);
    }
}
