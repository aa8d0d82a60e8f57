/*
 * Persists game data as XML strings in PlayerPrefs and keeps a small progress record (level, xp,
 * dig count, online id, rewrite time) in a lazily created static instance. setToRewrite and
 * UpdateIcoudCheckObject copy current values from the level, end-game-progress and online
 * singletons into that record and save it under the DATAS preload name. Only setToRewrite also
 * advances the record's timestamp. The serialize/deserialize helpers come in matching pairs by
 * format (string, byte array, generic-type string), and each parse goes through a resolver-less
 * XmlReader. preload only flips the static flags that steer local versus cloud loading.
 */
using UnityEngine;
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public static class GameSaver {

    [Serializable]
    public class IcloudCheckObject : IComparable {
        public int level;
        public int xp;
        public int digCount;
        public bool setOnlineId = false;
        public long onlineId = 0;
        public DateTime lastRewriteTime;

        public IcloudCheckObject() {
            level = 0;
            xp = 0;
            digCount = 0;
            setOnlineId = false;
            onlineId = 0;
            lastRewriteTime = DateTime.MinValue;
        }

        public int CompareTo(object obj) {
            if (obj is IcloudCheckObject) {
                IcloudCheckObject other = obj as IcloudCheckObject;
                // Negation reverses the natural order: level 5 against 3 gives 5.CompareTo(3) = 1,
                // which becomes -1, so the level-5 record sorts before.
                int comp = - level.CompareTo(other.level);
                if (comp == 0) {
                    comp = - xp.CompareTo(other.xp);
                    if (comp == 0) {
                        comp = - digCount.CompareTo(other.digCount);
                    }
                }
                return comp;
            }
            // Any other type, including null, makes this record compare as smaller, so it sorts
            // before that object.
            return -1;
        }
    }
    public static Action<int> newerDataLoaded;

    /// <summary>
    /// Shared record used by every static member; each accessor creates an empty one on first use,
    /// so no call order is required.
    /// </summary>
    static private IcloudCheckObject checkDataLocal = null;
    static private System.DateTime cloudLastForced = DateTime.MinValue;
    static public void SetOnlineId(long onlineId) {
        if (checkDataLocal == null) {
            checkDataLocal = new IcloudCheckObject();
        }
        checkDataLocal.onlineId = onlineId;
        checkDataLocal.setOnlineId = true;
    }

    static public void setToRewrite() {
        if (checkDataLocal == null) {
            checkDataLocal = new IcloudCheckObject();
        }
        checkDataLocal.level = InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel;
        checkDataLocal.xp = InGameSerializedSingleton<LevelManager>.Instance.experiences;
        checkDataLocal.digCount = InGameSerializedSingleton<EndGameProgressManager>.Instance.data.mineNumber;
        checkDataLocal.setOnlineId = InGameSerializedSingleton<OnlineFeatures>.Instance.dataObject.isSet;
        checkDataLocal.onlineId = InGameSerializedSingleton<OnlineFeatures>.Instance.dataObject.myId;
        // Keeps timestamps increasing across saves even when the stored time lies in the future: a
        // stored time 5 minutes ahead of now becomes 6 minutes ahead, otherwise the current UTC
        // time is taken.
        if (checkDataLocal.lastRewriteTime>System.DateTime.UtcNow) {
            checkDataLocal.lastRewriteTime = checkDataLocal.lastRewriteTime.AddMinutes(1);
        }
        else {
            checkDataLocal.lastRewriteTime = System.DateTime.UtcNow;
        }
        // Also pushes the timestamp to at least one minute past cloudLastForced.
        if (checkDataLocal.lastRewriteTime < cloudLastForced) {
            checkDataLocal.lastRewriteTime = cloudLastForced.AddMinutes(1);
        }
        // Saved as XML under the DATAS preload name; SaveObject logs and swallows any failure.
        SaveObject(LoadingScene.preloadNames[(int) LoadingScene.PreloadFile.DATAS], typeof (IcloudCheckObject),checkDataLocal);
        
    }

    /// <summary>
    /// Returns false when no id was set; id still receives whatever onlineId holds, which is 0 for
    /// a fresh record.
    /// </summary>
    static public bool haveOnlineId(out long id) {
        if (checkDataLocal == null) {
            checkDataLocal = new IcloudCheckObject();
        }
        id = checkDataLocal.onlineId;
        return checkDataLocal.setOnlineId;
    }

    /// <summary>
    /// Same copy and save as setToRewrite, but lastRewriteTime is left unchanged.
    /// </summary>
    static public void UpdateIcoudCheckObject() {
        if (checkDataLocal == null) {
            checkDataLocal = new IcloudCheckObject();
        }
        checkDataLocal.level = InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel;
        checkDataLocal.xp = InGameSerializedSingleton<LevelManager>.Instance.experiences;
        checkDataLocal.digCount = InGameSerializedSingleton<EndGameProgressManager>.Instance.data.mineNumber;
        checkDataLocal.setOnlineId = InGameSerializedSingleton<OnlineFeatures>.Instance.dataObject.isSet;
        checkDataLocal.onlineId = InGameSerializedSingleton<OnlineFeatures>.Instance.dataObject.myId;
        SaveObject(LoadingScene.preloadNames[(int) LoadingScene.PreloadFile.DATAS], typeof (IcloudCheckObject), checkDataLocal);
    }
    

    static public bool anyDocumentLoaded = false;
    static public bool isDocumentUpdated = false;
    static public bool saveOnlyToLocal = false;
    static public bool loadFromLocal = false;
    static public bool useIcloud = true;
    static public bool allDownloaded = false;
    static public bool forcediCloud = false;


    /// <summary>
    /// names is not read; the call only adjusts flags. Unless isDocumentUpdated is set, local
    /// loading is turned off and everything counts as downloaded; useIcloud is cleared and true is
    /// returned in every case.
    /// </summary>
    static public bool preload(string[] names) {
        if (!isDocumentUpdated) {
            loadFromLocal = false;
            allDownloaded = true;
        }
        useIcloud = false;
        return true;
    }
  
    /// <summary>
    /// Any exception from serialization or PlayerPrefs is logged and swallowed, so callers get no
    /// failure signal.
    /// </summary>
    public static void SaveObject(string name,Type objectType, object toSaveObject) {
        try {
            PlayerPrefs.SetString(name, SerializeObjectToString(toSaveObject, objectType));
        }
        catch (Exception e) {
            Debug.LogError(e.ToString());
        }
        
    }
    
    /// <summary>
    /// Returns null when the key is missing or holds an empty string; malformed stored XML still
    /// throws from the deserializer.
    /// </summary>
    public static object LoadObject(string name,Type objectType) {
        if (PlayerPrefs.HasKey(name) && PlayerPrefs.GetString(name) != string.Empty)
            return DeserializeObjectFromString(PlayerPrefs.GetString(name), objectType);
        return null;
    }

    private static XmlReaderSettings SafeReaderSettings() {
        XmlReaderSettings settings = new XmlReaderSettings();
        // With no resolver, the reader does not fetch external DTDs or entities referenced in the
        // XML.
        settings.XmlResolver = null;
        return settings;
    }

    public static byte[] SerializeObjectToByteArr(object pObject, Type type) {
        XmlSerializer xs = new XmlSerializer(type);
        using (MemoryStream memoryStream = new MemoryStream()) {
            using (StreamWriter xmlTextWriter = new StreamWriter(memoryStream, System.Text.Encoding.UTF8)) {
                xs.Serialize(xmlTextWriter, pObject);
                return memoryStream.ToArray();
            }
        }
    }
    public static object DeserializeObjectFromByteArr(byte[] bytes,Type type) {
        XmlSerializer xs = new XmlSerializer(type);
        using (MemoryStream memoryStream = new MemoryStream(bytes)) {
            using (StreamReader xmlTextWriter = new StreamReader(memoryStream, System.Text.Encoding.UTF8)) {
                return xs.Deserialize(XmlReader.Create(memoryStream, SafeReaderSettings()));
            }
        }
    }

    /// <summary>
    /// StringWriter gives a declaration naming UTF-16, which DeserializeObjectFromString reads back
    /// through a StringReader, so no byte encoding is involved.
    /// </summary>
    public static string SerializeObjectToString(object pObject, Type type) {
        XmlSerializer xs = new XmlSerializer(type);
        StringWriter textWriter = new StringWriter();
        xs.Serialize(textWriter, pObject);
        return textWriter.ToString(); 
    }
    public static object DeserializeObjectFromString(string pXmlizedString,Type type)  {
        XmlSerializer xs = new XmlSerializer(type);
        StringReader textReader = new StringReader(pXmlizedString);
        return xs.Deserialize(XmlReader.Create(textReader, SafeReaderSettings())); 
    }
    private static string UTF8ByteArrayToString(byte[] characters) { 
        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return (constructedString); 
    }
    private static Byte[] StringToUTF8ByteArray(string pXmlString) 
    { 
        UTF8Encoding encoding = new UTF8Encoding(); 
        Byte[] byteArray = encoding.GetBytes(pXmlString); 
        return byteArray; 
    }
    
    /// <summary>
    /// Serializes using the type argument T rather than pObject's runtime type, writing UTF-8 bytes
    /// into the memory stream and decoding them back into a string.
    /// </summary>
    public static string SerializeObject<T>(object pObject) { 
        string XmlizedString = null; 
        MemoryStream memoryStream = new MemoryStream(); 
        XmlSerializer xs = new XmlSerializer(typeof(T)); 
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, 
            System.Text.Encoding.UTF8); 
        xs.Serialize(xmlTextWriter, pObject); 
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream; 
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray()); 
        return XmlizedString; 
    }
    
    /// <summary>
    /// Inverse of SerializeObject: re-encodes the string as UTF-8 and parses those bytes as T.
    /// </summary>
    public static T DeserializeObject<T>(string pXmlizedString) { 
        XmlSerializer xs = new XmlSerializer(typeof(T)); 
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString)); 
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8); 
        return (T)xs.Deserialize(XmlReader.Create(memoryStream, SafeReaderSettings())); 
    }
}
