/*
 * Persists SaveData to a binary file under Application.persistentDataPath, keeps a backup copy of
 * the previous save, and stores a generated user name in PlayerPrefs. At subsystem registration
 * the user name is settled before the first Load. Save copies each registered Atom variable into
 * SaveData, then raises OnBeforeSave, writes the file and raises OnAfterSave; Load runs the
 * reverse, raising its events around the file read and then writing the stored values back into
 * the variables. Reading tries the main file, then the backup, and finally starts a fresh SaveData
 * while keeping copies of unreadable files.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityAtoms.BaseAtoms;
using UnityAtoms;
using UnityEngine.Events;

[CreateAssetMenu()]
public class SavingManager : SingletonSO<SavingManager>
{
    string saveFileName = "tcsSave";

    string saveFileNameBackup = "tcsSaveBackup";

    /// <summary>
    /// Both paths end in ".sav", giving tcsSave.sav and tcsSaveBackup.sav.
    /// </summary>
    private string saveFilePath => Path.Combine(Application.persistentDataPath, saveFileName + ".sav");
    private string saveFilePathBackup => Path.Combine(Application.persistentDataPath, saveFileNameBackup + ".sav");

    /// <summary>
    /// Load and Delete replace this object wholesale, so a SaveData reference taken from saveData
    /// before then goes on pointing at the old object.
    /// </summary>
    private SaveData _saveData = new SaveData();

    public SaveData saveData => _saveData;

    [System.NonSerialized]
    public UnityEvent OnBeforeSave = new UnityEvent(),
        OnAfterSave = new UnityEvent(),
        OnBeforeLoad = new UnityEvent(),
        OnAfterLoad = new UnityEvent();

    public string UserName { get; set; }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void Initialize()
    {
        I.InitializeLocal();
    }

    public void InitializeLocal()
    {
        GenerateUsername();
        Load();
    }

    /// <summary>
    /// Every variable in this list is written in Save and restored in Load.
    /// </summary>
    public List<AtomBaseVariable> variables = new List<AtomBaseVariable>();

    private void GenerateUsername()
    {
        // Reusing the stored name keeps the user name, which analytics reports, stable across
        // sessions until Delete removes it.
        if (PlayerPrefs.HasKey("saveName"))
        {
            UserName = PlayerPrefs.GetString("saveName");
            return;
        }
        
        string adj = SingletonSO<GlobalRef>.I.defaultWordBank
            .GetRandom(2f, 10f)
            .primaryText;

        string label = SingletonSO<GlobalRef>.I.defaultWordBank
            .GetRandom(3f, 6f)
            .primaryText;

        // The upper bound is exclusive, so num is 0 to 9998; the 0000 format pads it, making 7
        // appear as "adj-label#0007".
        int num = Random.Range(0, 9999);

        UserName = $"{adj}-{label}#{num:0000}";
        PlayerPrefs.SetString("saveName", UserName);
        PlayerPrefs.Save();
    }

    public void Save()
    {
        foreach (var variable in variables)
        {
            saveData.SaveVariable(variable);
        }

        // The variables are copied before OnBeforeSave, so listeners can still add data to
        // saveData before it is written.
        OnBeforeSave.Invoke();
        SaveFile();
        OnAfterSave.Invoke();
    }

    public void Load()
    {
        // OnAfterLoad runs after _saveData is replaced but before the Atom variables are restored,
        // so its listeners still see the variables' old values.
        OnBeforeLoad.Invoke();
        LoadFile();
        OnAfterLoad.Invoke();

        foreach (var variable in variables)
        {
            saveData.LoadVariable(variable);
        }
    }

    public void Delete()
    {
        _saveData = new SaveData();
        // Both files are removed, so the Load below finds neither and falls through to a fresh
        // SaveData, raising the load events as usual.
        File.Delete(saveFilePath);
        File.Delete(saveFilePathBackup);

        PlayerPrefs.DeleteKey("saveName");
        PlayerPrefs.Save();

        GenerateUsername();

        Load();
    }

    public bool SaveProfileExists()
    {
        // Only the main file is checked, so a lone backup reports no profile.
        return File.Exists(saveFilePath);
    }

    private void LoadFile()
    {
        try
        {
            #region Stage 1: Attempt to read from regular save and deserialize

            // A missing main file skips to the backup without logging anything.
            if (File.Exists(saveFilePath))
            {
                using (FileStream fileStream = File.Open(saveFilePath, FileMode.Open))
                {
                    // The binder limits which types the stream may create; any other type throws,
                    // the catch below logs it, and the backup is tried next.
                    BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new SaveBinder() };

                    _saveData = (SaveData)binaryFormatter.Deserialize(fileStream);
                    return;
                }
            }

            #endregion
        }
        catch (System.Exception e)
        {
            Debug.LogWarning($"[SavingManager] {saveFilePath} could not be read: {e.Message}");
        }

        try
        {
            #region Stage 2: If stage 1 failed, attempt to read from backup save and deserialize

            if (File.Exists(saveFilePathBackup))
            {
                using (FileStream fileStream = File.Open(saveFilePathBackup, FileMode.Open))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new SaveBinder() };

                    _saveData = (SaveData)binaryFormatter.Deserialize(fileStream);
                    return;
                }
            }

            #endregion
        }
        catch (System.Exception e)
        {
            Debug.LogWarning($"[SavingManager] {saveFilePathBackup} could not be read: {e.Message}");
        }

        #region Stage 3: If both stage 1 & 2 failed, keep the unread files aside (the next save overrides both) and start a fresh save

        // Unreadable files are copied aside, e.g. tcsSave.sav to tcsSave.sav.unread, replacing any
        // earlier copy; a failed copy is only logged so loading can still finish.
        foreach (string path in new[] { saveFilePath, saveFilePathBackup }.Where(File.Exists))
        {
            try { File.Copy(path, path + ".unread", overwrite: true); }
            catch (System.Exception e) { Debug.LogWarning($"[SavingManager] {path} could not be kept aside: {e.Message}"); }
        }

        _saveData = new SaveData();

        #endregion
    }

    private void SaveFile()
    {
        // Copy to backup first before overriding
        if (File.Exists(saveFilePath))
        {
            // The backup always holds the save before the latest one, so if writing the main file
            // fails partway, LoadFile falls back to it.
            File.Copy(saveFilePath, saveFilePathBackup, overwrite: true);
        }

        // FileMode.Create truncates an existing file, so no bytes from a longer earlier save
        // remain.
        using (FileStream fileStream = File.Open(saveFilePath, FileMode.Create))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();

            binaryFormatter.Serialize(fileStream, saveData);
        }
    }

    /// <summary>
    /// Lets a save file make only the types a save holds (SaveData, what it keeps and the framework
    /// collections and values they use); any other type fails the read as a damaged file does.
    /// </summary>
    private sealed class SaveBinder : SerializationBinder
    {
        /// <summary>
        /// Generic types are listed as open definitions and checked together with their arguments;
        /// the default comparer definitions are included because Dictionary and HashSet serialize
        /// their comparer along with their contents.
        /// </summary>
        static readonly HashSet<System.Type> allowed = new HashSet<System.Type>
        {
            typeof(SaveData), typeof(Core.LevelManagement.Level.LevelData), typeof(AbstractUpgradeEffect.UpgradeData),
            typeof(EndlessSettings.EndlessData), typeof(Steamworks.SteamLeaderboard_t), typeof(LeaderboardData), typeof(ApiCodeTokenResponse),
            typeof(Dictionary<,>), typeof(List<>), typeof(HashSet<>), typeof(KeyValuePair<,>), typeof(System.Tuple<,>), typeof(System.Tuple<,,>),
            EqualityComparer<int>.Default.GetType().GetGenericTypeDefinition(), EqualityComparer<LeaderboardData>.Default.GetType().GetGenericTypeDefinition(),
            typeof(object), typeof(string), typeof(bool), typeof(int), typeof(float),
        };

        public override System.Type BindToType(string assemblyName, string typeName)
        {
            var type = System.Type.GetType($"{typeName}, {assemblyName}");
            // Type.GetType returns null for a type it cannot resolve, which Allowed rejects, so
            // unknown names fail the read in the same way as disallowed ones.
            return Allowed(type) ? type : throw new SerializationException($"{typeName} is not kept in a save");
        }

        /// <summary>
        /// Arrays are judged by their element type, and generics by their definition and each
        /// argument, recursively: Dictionary&lt;string, List&lt;int&gt;&gt; passes, whereas
        /// Dictionary&lt;string, double&gt; fails because double is not listed.
        /// </summary>
        static bool Allowed(System.Type type) => type != null && (type.IsArray ? Allowed(type.GetElementType())
            : type.IsGenericType ? allowed.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(Allowed) : allowed.Contains(type));
    }
}
