/*
 * Renders a dedicated camera into a RenderTexture, reads a width-by-height region at the given
 * offsets into PNG bytes, optionally saves them under persistentDataPath, and hands them to a
 * callback. Process stores the callback and starts DoScreenshot, which enables the camera and
 * extra objects, shows the message, waits two frame ends, captures, then disables them again.
 */
using UnityEngine;
using System;
using System.Collections;

public class TakeScreenShot : MonoBehaviour
{
	/// <summary>
	/// Holds only the latest callback passed to Process.
	/// </summary>
	Action<byte[]> finished;
	public RenderTexture renderTexture;
	
	public Camera camera;
	public GameObject[] makeActive;
	public CCText messageText;
	public int width;
	public int height;
	public int xoffset;
	public int yoffset;
	
	IEnumerator DoScreenshot(string message, string name) {
		// Stays null without a name, in which case no file is deleted or written.
		string pathToImage = null;
		if (name != null && name.Length > 0) {
			pathToImage = Application.persistentDataPath + "/" + name;
			if (System.IO.File.Exists(pathToImage)) {
				System.IO.File.Delete(pathToImage);
			}
		}
		
		// enable our image render stuff
		camera.gameObject.SetActive(true);
		
		foreach (GameObject go in makeActive) {
			go.SetActive(true);
		}
		
		messageText.Text = message;
		
		yield return new WaitForEndOfFrame();
			
		yield return new WaitForEndOfFrame();
		
		// find a 2D texture big enough
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		
		// and grab the render
		camera.Render();
		// ReadPixels copies from the active RenderTexture, so it is set just before the read and
		// cleared right after.
		RenderTexture.active = renderTexture;
		texture.ReadPixels( new Rect(xoffset, yoffset, width, height), 0, 0);
		RenderTexture.active = null;
		texture.Apply();
		
		// stop the image renderer
		foreach (GameObject go in makeActive) {
			go.SetActive(false);
		}
		
		// texturify it and pass it back
		byte[] bytes = texture.EncodeToPNG();
		Destroy(texture);
		
		if (name != null && name.Length > 0) {
			System.IO.FileStream file = System.IO.File.Open(pathToImage, System.IO.FileMode.Create);
			System.IO.BinaryWriter binary = new System.IO.BinaryWriter(file);
			binary.Write(bytes);
			file.Close();
		}
		
		camera.gameObject.SetActive(false);
		
		if (finished != null) {
			finished(bytes);
		}
		
		yield return new WaitForSeconds(0.1f);
	}
	
	public void Process(string message, string name, Action<byte[]> finished) {
		this.finished = finished;
		
		gameObject.SetActive(true);
		StartCoroutine(DoScreenshot(message, name));
	}
}
