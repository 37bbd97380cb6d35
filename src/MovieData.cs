/*
 * Holds a movie's name, url, volume and duration as an asset that Save serializes to JSON through
 * JsonUtility; mData repeats these four fields as a plain serializable class.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu (fileName = "MovieData", menuName = "Movie", order = 1)]
public class MovieData :ScriptableObject
{
    public string movieName;
    public string url;
    public float volume;
    public double duration;


    public string Save()
    {
        return JsonUtility.ToJson(this);
    }
}


[System.Serializable]
public class mData
{

    public string movieName;
    public string url;
    public float volume;
    public double duration;
}
