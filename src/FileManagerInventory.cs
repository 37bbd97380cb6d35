/*
 * Imports picked video files into the inventory one at a time. The dialog result is sorted by path
 * and the first file is prepared. Each prepareCompleted event registers that file with its length,
 * adds it to the series chosen in the dropdown, saves, and prepares the next file until the queue
 * is empty, then refreshes the lists.
 */
using UnityEngine;
using UnityEngine.Video;
using SimpleFileBrowser;
using System;
using System.Collections;

public class FileManagerInventory : MonoBehaviour
{
	public InventoryTV tvPlayer;
	
	public VideoPlayer videoReader;

	string[] loadedFiles;

	void Start()
	{

		// The first child must hold the VideoPlayer; OnPrepaired drives the import chain.
		videoReader = transform.GetChild(0).GetComponent<VideoPlayer>();

        videoReader.prepareCompleted += OnPrepaired;

		
	}
    public void OnPrepaired(VideoPlayer vPlayer)
    {
		if(loadedFiles.Length > 0)
		{
			// The shown name is the file name.
			int movieIndex = tvPlayer.LoadMovie(System.IO.Path.GetFileName(loadedFiles[0]), loadedFiles[0],vPlayer.length);
			loadedFiles = loadedFiles.AsSpan(1,loadedFiles.Length-1).ToArray();
			// Dropdown value 0 is "Not in a Series", so value 2 adds the movie to series 1.
			if (tvPlayer.seriesDropdown.value > 0) tvPlayer.series[tvPlayer.seriesDropdown.value-1].AddMovie(movieIndex);
			tvPlayer.SavieMovies();
		}
		vPlayer.Stop();
		if (loadedFiles.Length > 0)
		{
			vPlayer.url = loadedFiles[0];
			vPlayer.Prepare();
		}
		else
		{
			tvPlayer.RefreshMovies();
		}
    }

	public void ShowFileDialog()
	{
		StartCoroutine(ShowLoadDialogCoroutine());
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
