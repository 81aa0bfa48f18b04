/*
 * Keeps one settings object alive across scenes: Awake picks the language, then loads the saved
 * settings and applies their sound and music flags to SoundManager. Each setter changes one field
 * of info and writes the whole object back to disk at once, so the file follows the latest change.
 */
using UnityEngine;
using SmartLocalization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class OthersManager : MonoBehaviour {

    public static OthersManager instance;

    public OthersInfo info;

    public LanguageManager languageManager;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        InitStartLanguage();

        Load();
    }

    private void Start()
    {
        InitStartLanguage();
    }

    public void Save()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        FileStream file = File.Create(GetSavedFilename());
        formatter.Serialize(file, info);
        file.Close();
    }

    void InitStartLanguage()
    {
        //load manager
        languageManager = LanguageManager.Instance;
        DontDestroyOnLoad(languageManager);

        //get system language
        string systemLanguage = languageManager.GetSystemLanguageEnglishName();

        // The first supported culture whose English name contains the system language's English
        // name wins; with no match, the current language stays.
        foreach (SmartCultureInfo culture in languageManager.GetSupportedLanguages())
        {

            if (culture.englishName.Contains(systemLanguage))
            {
                languageManager.ChangeLanguage(culture.languageCode);
                break;
            }
        }
    }

    void Load()
    {
        // When a save exists, SoundManager.instance must already be set, because its sources are
        // muted from the loaded flags.
        if (File.Exists(GetSavedFilename()))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(GetSavedFilename(), FileMode.Open);
            info = (OthersInfo)formatter.Deserialize(file);
            file.Close();
            Debug.Log("load OthersInfo");

            Debug.Log("2. isSound = " + info.isSound);
            SoundManager.instance.soundSource.mute = !info.isSound;
            Debug.Log("2. isMusic = " + info.isMusic);

            SoundManager.instance.bgMusicSource.mute = !info.isMusic;
        }
        else
        {
            // With no file, the defaults from OthersInfo(0) are written at once, so the next Load
            // finds a file.
            info = new OthersInfo(0);
            Save();
        }
    }

    string GetSavedFilename()
    {
        return Application.persistentDataPath + "/OtherInfo.gd";
    }

    public void ResetData()
    {
        // Load after Save reads the defaults back and reapplies their sound and music mute states.
        info = new OthersInfo(0);
        Save();
        Load();
    }

    public void UseControlLeftHand(bool value)
    {
        info.useControlLeftHand = value;
        Save();
    }

    public void SetTypeControl(string type)
    {
        info.typeControl = type;
        Save();
    }

    public void SetQualityLevel(string quality)
    {
        info.quality = quality;
        Save();
    }

    public static bool IsTouchControl()
    {
        // Returns false only on the Windows editor and the macOS editor and player; every other
        // platform counts as touch.
        return !(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor);

    }
}
