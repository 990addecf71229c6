using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Linq;


/// <summary>
/// Lists the files in one Drive folder on Start, then downloads up to five of them at random.
/// Textures are cached by file ID.
/// </summary>
public class GoogleImageDownloadService:MonoBehaviour
{
    public string apiKey = "YOUR_API_KEY"; // Add your API Key here
    public string folderId = "YOUR_FOLDER_ID"; // Add your public folder ID here
    public List<GoogleDriveFile> AvailableFiles = new List<GoogleDriveFile>(); //Stores all found Files in folder
    public List<Texture2D> DownloadedFiles = new List<Texture2D>();
    private Dictionary<string, Texture2D> downloadedFiles = new Dictionary<string, Texture2D>(); // Key is the file ID

     private void Start()
    {
        StartCoroutine(FetchImageList()); // fetch Files from drive folder
    }

    IEnumerator FetchImageList()
    {
        string url = $"https://www.googleapis.com/drive/v3/files?q='{folderId}'+in+parents&key={apiKey}&fields=files(id,name,mimeType)";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // Deserialize the JSON response using JSON.NET
                var response = JsonConvert.DeserializeObject<GoogleDriveResponse>(request.downloadHandler.text);
                Debug.Log("Image info retrieved: " + response.files.Count);


                AvailableFiles = response.files;

                // Each pick is drawn with replacement, so a file can come up more than once. A
                // repeat hits the cache, so fewer than five textures may result. An empty folder
                // skips the loop.
                for (int i = 0; i < 5 && AvailableFiles.Count > 0; i++)
                {
                    GoogleDriveFile randFile = AvailableFiles[UnityEngine.Random.Range(0, AvailableFiles.Count)];

                    // Yielding the nested coroutine makes the downloads run one after another, not
                    // in parallel.
                    yield return DownloadImage(randFile);
                }

            }
            else
            {
                Debug.LogError("Failed to fetch images: " + request.error);
            }
        }
    }

    // Download a single image from Google Drive
    public IEnumerator DownloadImage(GoogleDriveFile file, System.Action<Texture2D> callback = null)
    {
        // A cached file returns at once, with no request.
        if (downloadedFiles.ContainsKey(file.id))
        {
            callback?.Invoke(downloadedFiles[file.id]);  // Return the cached texture
            yield break;
        }

        // Entries that are not images are skipped. The callback is never invoked for them, and it
        // is not invoked when a download fails.
        if (file.mimeType.StartsWith("image/"))  // Only download image files
        {
            string imageUrl = $"https://www.googleapis.com/drive/v3/files/{file.id}?alt=media&key={apiKey}";
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(imageUrl))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(request);
                    downloadedFiles[file.id] = texture;
                    callback?.Invoke(downloadedFiles[file.id]);  // Return the cached texture
                    // Rebuilt from the cache after every success, so the public list always
                    // mirrors the dictionary's values.
                    DownloadedFiles = downloadedFiles.Values.ToList();
                }
                else
                {
                    Debug.LogError("Failed to load image: " + request.error);
                }
            }
        }
    }

}

[Serializable]
public class GoogleDriveFile
{
    public string id;          // File ID
    public string name;        // File name (optional)
    public string mimeType;    // MIME type (e.g., "image/png", "image/jpeg", etc.)
}

// Class representing the Google Drive API response
[Serializable]
public class GoogleDriveResponse
{
    public List<GoogleDriveFile> files;  // List of files in the folder
}
