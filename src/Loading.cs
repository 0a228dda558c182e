/*
 * Loading-scene step that waits m_delayNextSceneBy seconds, then loads a build from file if
 * ConstantObj asks for it, or the next scene otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class Loading : MonoBehaviour 
{
	public float m_delayNextSceneBy;
	
	void Awake()
	{
	
	}

	System.Collections.IEnumerator Start () 
	{
		if( ConstantObj.Instance == null )
		{
			yield break;
		}
	
		yield return new WaitForSeconds(m_delayNextSceneBy);

		if( ConstantObj.Instance.LoadFromFile() )
		{
			// The flag is cleared before loading, so the request applies only once.
			ConstantObj.Instance.SetLoadFromFile(false);
			ConstantObj.Instance.LoadBuildFromFile(ConstantObj.Instance.GetCurrentBuildFilename(ConstantObj.Instance.LoadFromFileIsOnlineBuild()));
		}
		else
		{
			ConstantObj.Instance.LoadNextScene();
		}
	}
}
