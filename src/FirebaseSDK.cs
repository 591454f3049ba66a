using System;
using Firebase.Database;
using Firebase.Storage;
using UnityEngine;

public class FirebaseSDK : MonoBehaviour
{
    public static FirebaseSDK instance;
    public DatabaseReference db;
    StorageReference storage;

    void Awake()
    {
        instance = this;
        db = FirebaseDatabase.DefaultInstance.RootReference;
    }

    public void InitializeStorage()
    {
        storage = FirebaseStorage.DefaultInstance.RootReference;
    }

    /// <summary>
    /// Uploads the bytes as fileName. onDone gets true and the stored path, or false and the error;
    /// onProgress, when given, gets the whole percent sent.
    /// </summary>
    public void UploadFirebase_Byte(byte[] data, string fileName, Action<bool, string> onDone, Action<float> onProgress)
    {
        storage.Child(fileName).PutBytesAsync(data, new StorageProgress<UploadState>(state =>
        {
            if (onProgress != null)
                onProgress(state.BytesTransferred * 100 / state.TotalByteCount);
        })).ContinueWith(task =>
        {
            if (task.IsFaulted)
                onDone(false, task.Exception.InnerException.Message);
            else
                onDone(true, task.Result.Path);
        });
    }

    public void DeleteFile(string fileName)
    {
        storage.Child(fileName).DeleteAsync();
    }
}
