/*
 * Keeps the player's data as one SimpleJSON object, stored on the device as a
 * BinaryFormatter-serialized JSON string and pushed to the cloud through CloudServicesManager.
 * LoadData must run first, because it sets dataJson, which Get, Put and HasLoginInfoStored all
 * read. After loading, it either starts developer authentication or goes straight to player setup.
 * Every save also refreshes lastModified from the file's UTC write time.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class GridDataSet {
    /// <summary>
    /// All saves and loads use this single file under the device's persistent data folder.
    /// </summary>
    string dataPath = Application.persistentDataPath + "/gpi.dat";

    JSONNode dataJson;
    CloudServicesManager cloudServices;

    /// <summary>
    /// Set only after a successful write or load, in UTC.
    /// </summary>
    public DateTime lastModified;

    // The save file only ever holds a plain string, so no type may be bound while reading it.
    class StringOnlyBinder : SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }

    public GridDataSet(CloudServicesManager cloudServicesManager) {
        cloudServices = cloudServicesManager;
    }

    /// <summary>
    /// Always saves locally first, so the device copy is current even when there is no login. With
    /// login details stored it pushes the data to the cloud; without them the sync status is set to
    /// "na".
    /// </summary>
    public void SyncData() {
        SaveDataLocally();

        if (HasLoginInfoStored()) {
            cloudServices.lambdaServices.UpdatePlayerDynamoInfo();
        }
        else {
            cloudServices.uiController.purgoUIManager.SetSyncingStatus("na");
        }
    }

    public void SaveDataLocally() {
        SaveDataLocally(ToJSONString());
    }

    /// <summary>
    /// File.Create replaces any existing file. The whole JSON text is written as a single
    /// serialized string.
    /// </summary>
    public void SaveDataLocally(string jsonString) {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(dataPath);
        bf.Serialize(file, jsonString);
        file.Close();
        lastModified = File.GetLastWriteTimeUtc(dataPath);
    }

    public void LoadData() {
        Debug.Log(dataPath);
        if (File.Exists(dataPath)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new StringOnlyBinder();
            FileStream file = File.Open(dataPath, FileMode.Open);

            // A failed read, a failed cast or a failed parse replaces both the memory copy and the
            // file with an empty object.
            try {
                dataJson = JSON.Parse((string)bf.Deserialize(file));
                lastModified = File.GetLastWriteTimeUtc(dataPath);
                file.Close();
            }
            catch (Exception) {
                file.Close();
                CreateEmptyDataSet();
            }
        }
        else {
            CreateEmptyDataSet();            
        }

        cloudServices.uiController.SetLoadingBar(.45f);
        // This check needs dataJson to be set, which both branches above guarantee.
        if (HasLoginInfoStored() && !cloudServices.isLoggedIn) {
            cloudServices.lambdaServices.DeveloperAuth(false, "", "", "");
        }
        else {
            cloudServices.SetupPlayerInfo();
        }
    }

    public void CreateEmptyDataSet() {
        dataJson = JSON.Parse("{}");
        SaveDataLocally();
    }

    public void DeleteLocalData() {
        dataJson = JSON.Parse("{}");
        File.Delete(dataPath);
    }

    /// <summary>
    /// Changes memory only; nothing reaches disk until SaveDataLocally or SyncData runs.
    /// </summary>
    public void Put(string key, string value) {
        dataJson[key] = value;
    }

    public string Get(string key) {
        return dataJson[key];
    }

    public string ToJSONString() {
        return dataJson.ToJSON(0);
    }

    /// <summary>
    /// Both keys must be present; one of them alone does not count as stored login information.
    /// </summary>
    public bool HasLoginInfoStored() {
        return Get("loginEmail") != null && Get("loginHash") != null;
    }

    /// <summary>
    /// Writes the raw string to disk first, then replaces the memory copy with its parsed form.
    /// </summary>
    public void UpdateLocalDataFromJsonString(string jsonString) {
        SaveDataLocally(jsonString);
        dataJson = JSON.Parse(jsonString);
    }
}
