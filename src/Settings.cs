/*
 * Holds the game's global state as static members: current scene, location and level, level tuning
 * values, and player data kept in PlayerPrefs under string keys such as "money", "<skill>Count"
 * and "<Location>_<level>_stars". The record setters build their keys from the static location and
 * level, so both must name the level just played before SetRecordPoints, SetRecordWords or
 * SetRecordStars is called. Localized text lives in a static dictionary that only the instance
 * constructor fills, so GetText returns "null" until one Settings object exists. TranslateText
 * maps Russian letters to other characters through parallel character tables.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameUp;

public class Settings
{

    /// <summary>
    /// Member order matters: AddTranslation pairs its i-th argument with (Language)i, so every
    /// translation list is given as English first, then Russian.
    /// </summary>
    public enum Language
    {
        English,        Russian,
    };

    /// <summary>
    /// The numeric values 0 to 4 feed GetCurrentLevelId, where the location number is multiplied by
    /// the levels per world.
    /// </summary>
    public enum Location : int
    {
    	Castle1,
    	Castle2,
    	Castle3,
    	Castle4,
    	Castle5
    };

    public enum Scene
    {
        Menu,
        Game
    };

    public static Scene scene;
    public static Actions.VoidVoid replayLevel;
    public static Actions.VoidVoid nextLevel;

    public static string adsIdAndroid = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";


    /// <summary>
    /// Together with level, selects the PlayerPrefs keys that the record setters write, for example
    /// "Castle2_3_points".
    /// </summary>
    public static Location location = Location.Castle1;
    public static int level = 0;

    public static float wordsToAddOnStart = 1;
    public static float emptyChance = 1;
    public static Vector3 pointsToStars = new Vector3((float)100, (float)200, (float)1000);
    
    public static GameController.LevelTargets levelTargets = new GameController.LevelTargets("99&10&20");

    /// <summary>
    /// Replaced by a fresh list holding two entries whenever a Settings instance is constructed.
    /// </summary>
    public static List<Vector2> blockers = new List<Vector2>();
    public static List<float> hintCooldowns = new List<float>();

    public static int moveLimit = 2;

    public static int buyMovesCost = 2000;
    public static int buyMovesAward = 2;

    /// <summary>
    /// Lookup table for GetRightRus: a character found at some index in rus is swapped for the
    /// character at the same index here, so both strings are 66 characters long and must stay
    /// aligned.
    /// </summary>
    static string eng = "AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz" + "[{\\|]}^~_#&</>";
    static string rus = "АаБбВвГгДдЕеЁёЖжЗзИиЙйКкЛлМмНнОоПпРрСсТтУуФфХхЦцЧчШшЩщЪъЫыЬьЭэЮюЯя";
    static string ukr = "АаБбВвГгДдЕеҐґЖжЗзИиЙйКкЛлМмНнОоПпРрСсТтУуФфХхЦцЧчШшЩщЇїІіЬьЄєЮюЯя";

    /// <summary>
    /// The getter returns English whatever was stored, so GetText and TranslateText called without
    /// a custom language both resolve English entries; the setter stores the choice and tells
    /// GUIController to refresh.
    /// </summary>
    public static Language language
    {
        get
        {
            return Language.English;
        }
        set
        {
            PlayerPrefs.SetInt("language", (int)value);
            GUIController.OnLanguageChange();
        }
    }
    public static bool isTutorial
    {
        // A missing key counts as true, so a fresh install starts in tutorial mode; music and
        // sounds below default the same way.
        get { return !PlayerPrefs.HasKey("isTutorial") ? true : (PlayerPrefs.GetInt("isTutorial") == 1); }
        set { PlayerPrefs.SetInt("isTutorial", value ? 1 : 0); }
    }
    public static bool music
    {
        get { return !PlayerPrefs.HasKey("music") ? true : (PlayerPrefs.GetInt("music") == 1); }
        set
        {
            // The audio mute state changes first and the flag is stored afterwards.
            if (value)
                AudioController.instance.UnMuteMusic();
            else
                AudioController.instance.MuteMusic();
            PlayerPrefs.SetInt("music", value ? 1 : 0);
        }
    }
    public static bool sounds
    {
        get { return !PlayerPrefs.HasKey("sounds") ? true : (PlayerPrefs.GetInt("sounds") == 1); }
        set {
            if (value)
                AudioController.instance.UnMuteSounds();
            else
                AudioController.instance.MuteSounds();
            PlayerPrefs.SetInt("sounds", value ? 1 : 0);
        }
    }
    public static bool vibration
    {
        // Unlike the other toggles, vibration defaults to off when no key is stored.
        get { return !PlayerPrefs.HasKey("vibration") ? false : (PlayerPrefs.GetInt("vibration") == 1); }
        set { PlayerPrefs.SetInt("vibration", value ? 1 : 0); }
    }

    public static int money
    {
        get
        {
            // The first read seeds a starting balance of 100, so a new player never reads 0.
            if (!PlayerPrefs.HasKey("money"))
                PlayerPrefs.SetInt("money", 100);
            return PlayerPrefs.GetInt("money");
        }
        set { PlayerPrefs.SetInt("money", value); }
    }
	
    public static int GetNumWorlds() {
    	return 4;
    }
    
    public static int GetNumLevelsPerWorld() {
    	return 25;
    }

    /// <summary>
    /// Returns -1 when no GameController exists; otherwise, for example, Castle3 (value 2) at level
    /// 4 gives 2 * 25 + 4 = 54.
    /// </summary>
    public static int GetCurrentLevelId() {
        if (GameController.instance == null)
            return -1;
        else
        return (int)location * GetNumLevelsPerWorld() + level;
    }


    static Dictionary<string, string> textTranslations;

    /// <summary>
    /// Filling the static translation table here rather than in a static constructor means GetText
    /// works only after an instance is created; a second instance rebuilds the table from scratch
    /// instead of adding duplicate keys.
    /// </summary>
    public Settings()
    {
        CreateTranslations();

        blockers = new List<Vector2>();
        blockers.Add(new Vector2(2,4));
        blockers.Add(new Vector2(3,4));
        hintCooldowns = new List<float>();
        hintCooldowns.Add(5);
    }

    /// <summary>
    /// Builds keys as "&lt;type&gt;_&lt;Language&gt;", e.g. "Back_Russian"; it needs one
    /// translation per enum member, and Dictionary.Add throws if the same type is registered twice.
    /// </summary>
    static void AddTranslation(string type, params string[] translations)
	{
        for (int i = 0; i < System.Enum.GetNames(typeof(Settings.Language)).Length; i++)
			textTranslations.Add(type + "_" + (Language)i, translations[i]);
	}

    public static string GetText(string key)
    {
        if (textTranslations == null)
        {
            Debug.LogError("No translations");
            return "null";
        }
        // Missing keys fall back to the "null" entry through one recursive call; if that entry is
        // missing too, the literal string "null" is returned, so the recursion never goes deeper.
        if (textTranslations.ContainsKey(key + "_" + Settings.language))
            return textTranslations[key + "_" + Settings.language];
        else if (key == "null")
        {
            Debug.LogError("No null translations");
            return "null";
        }
        else
        {
            Debug.LogWarning("Haven't translated: " + key);
            return GetText("null");
        }
    }

    void CreateTranslations()
    {
        textTranslations = new Dictionary<string, string>();

        // Registered first because GetText falls back to this entry for every untranslated key.
        AddTranslation("null", "Null", "Ашибачке");

        AddTranslation("InDevelopment", "In development", "В разработке");
        AddTranslation("Achievments", "Achievments", "Достижения");
        AddTranslation("Word1Description", "Find word \nCAT", "Найдите слово\nКОТ");
        AddTranslation("Standart1Description", "Collect 20\nletters", "Соберите 20\nбукв");
        AddTranslation("Stars1Description", "Collect 5\nstars", "Соберите 5\nзвёзд");
        AddTranslation("Reward", "Reward", "Награда");
        AddTranslation("Record", "Record", "Рекорд");
        AddTranslation("Buy", "Buy", "Купить");
        AddTranslation("Options", "Options", "Опции");
        AddTranslation("Cat", "cat", "кот");
        AddTranslation("AchievmentGot", "New achievment", "Открыто достижение");
        AddTranslation("Target", "Target", "Цель");

        // GetLocationName reads these by appending "Name" to a Location member name, so each enum
        // member needs a matching entry here.
        AddTranslation("Castle1Name", "Castle 1", "Замок 1");
        AddTranslation("Castle2Name", "Castle 2", "Замок 2");
        AddTranslation("Castle3Name", "Castle 3", "Замок 3");
        AddTranslation("Castle4Name", "Castle 4", "Замок 4");
        AddTranslation("Castle5Name", "Castle 5", "Замок 5");


        AddTranslation("History", "History", "История");
        AddTranslation("Authors", "Authors", "Авторы");
        AddTranslation("Back", "Back", "Назад");
        AddTranslation("English", "English", "Английский");
        AddTranslation("Russian", "Russian", "Русский");

        AddTranslation("x", "x", "х");
        AddTranslation("Skill1BuyDescription", "Virvi\nglaz", "Вырви\nглаз");
        AddTranslation("Skill2BuyDescription", "Stiril\nfishki", "Стырил\nфишки");
        AddTranslation("Skill3BuyDescription", "Yakor\nbomja", "Якорь\nбомжа");

        AddTranslation("Moves", "Moves", "Ходов сделано");
        AddTranslation("BestWord", "Best Word", "Лучшее слово");

        AddTranslation("Level", "Level", "Уровень");
        AddTranslation("WithoutWords", "no words", "без слов");
        AddTranslation("ToLevels", "To levels", "К уровням");
        AddTranslation("Continue", "Continue", "Продолжить");
        AddTranslation("ToMap", "To map", "К карте");
        AddTranslation("ToMenu", "To menu", "В меню");
    }

    public static void RemoveSkillCount(string skill)
    {
        // A missing key reads as 0, and the count is lowered by one with no bound check.
        int count = PlayerPrefs.GetInt(skill + "Count", 0);
        PlayerPrefs.SetInt(skill + "Count", count - 1);
    }
    /// <summary>
    /// Returns true and saves only when the change is accepted: with a stored count the new total
    /// must be above zero, so a count of 1 with toAdd -1 is refused and left unchanged; with no
    /// stored count any non-negative toAdd, including 0, is saved as the count.
    /// </summary>
    public static bool AddSkillCount(string skill, int toAdd)
    {
        if (PlayerPrefs.HasKey(skill + "Count"))
        {
            if (PlayerPrefs.GetInt(skill + "Count") + toAdd > 0)
            {
                PlayerPrefs.SetInt(skill + "Count", PlayerPrefs.GetInt(skill + "Count") + toAdd);
                return true;
            }
            else
                return false;
        }
        else
        {
            if (toAdd < 0)
                return false;
            else
            {
                PlayerPrefs.SetInt(skill + "Count", toAdd);
                return true;
            }
        }
    }
    public static int GetSkillCount(string skill)
    {
        if (PlayerPrefs.HasKey(skill + "Count"))
            return PlayerPrefs.GetInt(skill + "Count");
        else
            return 0;
    }

    public static string GetLocationName(Location location)
    {
        return GetText(location + "Name");
    }

    /// <summary>
    /// Keeps the highest score: a stored 150 is replaced by 200, but a lower score leaves it alone.
    /// </summary>
    public static void SetRecordPoints(int points)
    {
        int oldPoints = GetRecordPoints(location, level);
        if (points > oldPoints)
            PlayerPrefs.SetInt(location + "_" + level + "_points", points);
    }

    public static int GetRecordPoints(Location location, int level)
    {
        return PlayerPrefs.GetInt(location + "_" + level + "_points", 0);
    }

    /// <summary>
    /// Keeps the smallest word count, with a stored 0 treated as unset: stored 7 and words 5 saves
    /// 5, while stored 0 and words 9 saves 9.
    /// </summary>
    public static void SetRecordWords(int words)
    {
        if (PlayerPrefs.HasKey(location + "_" + level + "_words"))
            PlayerPrefs.SetInt(location + "_" + level + "_words", 
                (PlayerPrefs.GetInt(location + "_" + level + "_words") != 0) ? 
                Mathf.Min(words, PlayerPrefs.GetInt(location + "_" + level + "_words")) : words);
        else
            PlayerPrefs.SetInt(location + "_" + level + "_words", words);
    }

    /// <summary>
    /// Achievement progress gets only a gain over the stored stars, while the stored value keeps
    /// the maximum. onEnd is either handed to the achievement menu or called at once, never both.
    /// </summary>
    public static void SetRecordStars(int stars, Actions.VoidVoid onEnd = null)
    {
        if (PlayerPrefs.HasKey(location + "_" + level + "_stars"))
        {
            // Only the gain counts toward the achievement: stored 2 and new 3 adds 1, while new 1
            // adds 0.
            int toAdd = Mathf.Max(0, stars - PlayerPrefs.GetInt(location + "_" + level + "_stars"));
            AchievmentController.Achievement achievment = AchievmentController.AddProgress("stars", null, toAdd);
            if (achievment != null)
                new AchievmentGotMenu(achievment, onEnd);
            else if (onEnd != null)
                onEnd();
            // The maximum is written after the achievement handling, so a worse result never
            // lowers the stored stars.
            PlayerPrefs.SetInt(location + "_" + level + "_stars", Mathf.Max(stars, PlayerPrefs.GetInt(location + "_" + level + "_stars")));
        }
        else
        {
            // On the first record the full star count is both stored and counted as achievement
            // progress.
            PlayerPrefs.SetInt(location + "_" + level + "_stars", stars);
            int toAdd = stars;
            AchievmentController.Achievement achievment = AchievmentController.AddProgress("stars", null, toAdd);
            if (achievment != null)
                new AchievmentGotMenu(achievment, onEnd);
            else if (onEnd != null)
                onEnd();
        }
    }

    public static int GetRecordStars(Location location, int level)
    {
        return PlayerPrefs.GetInt(location + "_" + level + "_stars", 0);
    }

    public static int GetRecordWords(Location location, int level)
    {
        return PlayerPrefs.GetInt(location + "_" + level + "_words", 0);
    }

    public static bool IsOpenedLocation(Location location)
    {
        // A missing key reads as 0, so a location counts as closed until OpenLocation has stored 1
        // for it.
        return PlayerPrefs.GetInt(location + "_opened") == 1;
    }

    public static void OpenLocation(Location location)
    {
        PlayerPrefs.SetInt(location + "_opened", 1);
    }

    /// <summary>
    /// Linear search of the Russian table; characters not in it, such as digits or spaces, are
    /// returned unchanged.
    /// </summary>
    static char GetRightRus(char c)
    {
        for (int i = 0; i < rus.Length; i++)
            if (rus[i] == c)
                return eng[i];
        return c;
    }

    static char GetRightUkr(char c)
    {
        for (int i = 0; i < ukr.Length; i++)
            if (ukr[i] == c)
                return eng[i];
        return c;
    }

    /// <summary>
    /// Builds the result one character at a time, so for example "Кот" becomes "Kkot" because each
    /// Cyrillic letter takes the character at its index in the Latin table.
    /// </summary>
    static string TranslateTextFromRussian(string rus)
    {
        string result = string.Empty;
        for (int i = 0; i < rus.Length; i++)
            result += GetRightRus(rus[i]);
        return result;
    }

    /// <summary>
    /// isCustomLanguage lets a caller force a language, which is the route to the Russian branch
    /// while the language getter reports English; English text is returned untouched.
    /// </summary>
    public static string TranslateText(string text, bool isCustomLanguage = false, Language customLanguage = Language.English)
    {
        Language language = isCustomLanguage ? customLanguage : Settings.language;
        switch (language)
        {
            case Language.English:
                return text;
            case Language.Russian:
                    return TranslateTextFromRussian(text);
            default:
                    return text;
        }
    }
}
