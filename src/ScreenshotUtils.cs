/*
 * Renders a camera off-screen into a PNG in a screenshots folder under persistentDataPath, and
 * works out where such PNGs are stored. Awake keeps a single Instance: any later component
 * destroys itself, and TakeScreenshot returns unless it runs on Instance. File names come from
 * ConstantObj. An online, non-local build uses the layout online filename, and any other build
 * uses its build name plus .png. Each method creates the folder if it is missing.
 */
using UnityEngine;
using System.IO;

public class ScreenshotUtils : MonoBehaviour
{
	public int	resWidth = 640; 
	public int	resHeight = 480;
	
	public static ScreenshotUtils Instance { get; set; }
	public string m_screenshotsFolder = "screenshots";

	private void Awake() 
	{
		// Singleton
		if(Instance != null)
		{
			Destroy(this);
			return;
		}
		
		Instance = this;
	}
	
	public void TakeScreenshot(Camera a_camera) 
	{
		if(Instance != this)
			return;
		
		// If screenshots folder is not exist
		if(!Directory.Exists(Application.persistentDataPath + "/" + m_screenshotsFolder))
			Directory.CreateDirectory(Application.persistentDataPath + "/" + m_screenshotsFolder);
		
		string filename = string.Empty;
		if(ConstantObj.Instance)
		{
			if(ConstantObj.Instance.GetCurrentBuild().GetOnlineID() > 0 && !ConstantObj.Instance.GetCurrentBuild().IsLocal())
				filename = string.Format("{0}/{1}", Application.persistentDataPath + "/" + m_screenshotsFolder, ConstantObj.Instance.GetLayoutScreenshotOnlineFilename());
			else
				filename = string.Format("{0}/{1}.png", Application.persistentDataPath + "/" + m_screenshotsFolder, ConstantObj.Instance.BuildNameString());
		}
		
		// Without ConstantObj no name is built, so nothing is rendered or written.
		if (filename == string.Empty)
			return;

		// The camera draws into a temporary target of resWidth by resHeight with a 24-bit depth
		// buffer, whatever the screen size. ReadPixels copies from the active RenderTexture, so
		// active must be set before the read.
		RenderTexture _rt = new RenderTexture (resWidth, resHeight, 24); 
		a_camera.targetTexture = _rt;
		Texture2D screenShot = new Texture2D (resWidth, resHeight, TextureFormat.RGB24, false);
		
		a_camera.Render(); 
		RenderTexture.active = _rt;
		
		screenShot.ReadPixels (new Rect (0, 0, resWidth, resHeight), 0, 0);
		// Clearing targetTexture and active returns the camera to normal screen rendering before
		// the temporary texture is destroyed.
		a_camera.targetTexture = null;
		RenderTexture.active = null;
		
		Destroy (_rt);
		
		byte[] bytes = screenShot.EncodeToPNG();
		Destroy (screenShot);
		File.WriteAllBytes (filename, bytes);

		a_camera.ResetAspect();
	} 
	
	public string GetScreenshotLocation(Build a_build, bool a_isOnlineBuild)
	{
		// If screenshots folder is not exist
		if(!Directory.Exists(Application.persistentDataPath + "/" + m_screenshotsFolder))
			Directory.CreateDirectory(Application.persistentDataPath + "/" + m_screenshotsFolder);
		
		string filename = string.Empty;
		if(ConstantObj.Instance && a_build != null)
		{
			// Online naming needs the caller's flag, an online ID above zero and a non-local
			// build. The online name comes from ConstantObj, not from a_build. Without ConstantObj
			// or a build, the result is an empty string.
			if(a_isOnlineBuild && a_build.GetOnlineID() > 0 && !a_build.IsLocal())
				filename = string.Format("{0}/{1}", Application.persistentDataPath + "/" + m_screenshotsFolder, ConstantObj.Instance.GetLayoutScreenshotOnlineFilename());
			else
				filename = string.Format("{0}/{1}.png", Application.persistentDataPath + "/" + m_screenshotsFolder, ConstantObj.Instance.BuildNameString(a_build));
		}
		
		return filename;
	}
	
	/// <summary>
	/// Always uses the build-name form for this ID, and returns an empty string without
	/// ConstantObj.
	/// </summary>
	public string GetScreenshotLocation(int a_buildID)
	{
		// If screenshots folder is not exist
		if(!Directory.Exists(Application.persistentDataPath + "/" + m_screenshotsFolder))
			Directory.CreateDirectory(Application.persistentDataPath + "/" + m_screenshotsFolder);
		
		string filename = string.Empty;
		if(ConstantObj.Instance)
			filename = string.Format("{0}/{1}.png", Application.persistentDataPath + "/" + m_screenshotsFolder, ConstantObj.Instance.BuildNameString(a_buildID));

		return filename;
	}
}
