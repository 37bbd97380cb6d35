/*
 * Imports picked video files into the TV player one at a time. The chosen paths are sorted
 * case-insensitively and queued. Each prepareCompleted event stores the prepared file as a movie
 * named after its file with the player's length, saves, rebuilds the showing list and prepares the
 * next file. When the queue empties, the menu is reset and refreshed.
 */
using UnityEngine;
using UnityEngine.Video;
using SimpleFileBrowser;
using TMPro;
using System;
using System.Collections;

public class FileManagerTest : MonoBehaviour
{
	public TVPlayer tvPlayer;
	public VideoPlayer videoReader;
	
	public AddShowing showing;
	
	string[] loadedFiles;

	void Start()
	{
		videoReader = transform.GetChild(0).GetComponent<VideoPlayer>();

        videoReader.prepareCompleted += OnPrepaired;

		
	}
    public void OnPrepaired(VideoPlayer vPlayer)
    {
		if(loadedFiles.Length > 0)
		{
			tvPlayer.LoadMovie(System.IO.Path.GetFileName(loadedFiles[0]), loadedFiles[0],vPlayer.length);
			// The handled file is dropped from the front, so loadedFiles[0] is the next file to
			// prepare.
			loadedFiles = loadedFiles.AsSpan(1,loadedFiles.Length-1).ToArray();
			tvPlayer.SavieMovies();
			showing.ReloadInventory();
		}
		vPlayer.Stop();
		if (loadedFiles.Length > 0)
		{
			vPlayer.url = loadedFiles[0];
			vPlayer.Prepare();
		}
		else
		{
			tvPlayer.menuCanvas.Reset();
			tvPlayer.menuCanvas.Refresh();
		}
    }

	public void ShowFileDialog()
	{
		StartCoroutine(ShowLoadDialogCoroutine());
	}
	IEnumerator SetVideoLength()
	{
		yield return new WaitForSeconds(0.2f);
	}
	IEnumerator ShowLoadDialogCoroutine()
	{
		yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.Files, true, null, null, "Load Files", "Load");

		if (FileBrowser.Success)
		{
			Array.Sort(FileBrowser.Result, StringComparer.CurrentCultureIgnoreCase);
			loadedFiles = new string[FileBrowser.Result.Length];
			FileBrowser.Result.CopyTo(loadedFiles,0);
				
			videoReader.url = loadedFiles[0];
			videoReader.Prepare();
		}
	}
}
