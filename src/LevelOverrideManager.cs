/*
 * Fetches per-level overrides from a server (move limits, two- and three-star scores, bomb phases)
 * and serves them by level number. The first instance becomes a persistent singleton, makes a
 * random seed and starts a load. LoadData throttles reloads and runs _LoadData, which posts device
 * details and passes the reply to Parse. The reply is accepted only if its hash matches an MD5 of
 * its version, the secret and the seed. Getters return -1 until a load is accepted, or when a
 * level has no entry.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml;

public class LevelOverrideManager : MonoBehaviour 
{
    public static LevelOverrideManager current;

    /// <summary>
    /// True only after a load that passed the hash check; any failed check clears it.
    /// </summary>
    public bool IsLoaded = false;
    public string ConfigVersion = string.Empty;

    /// <summary>
    /// Set by Parse on any exception, including a repeated level number, and makes _LoadData reject
    /// the load.
    /// </summary>
    private bool _error = false;
    /// <summary>
    /// 0 means no load has started; otherwise it holds the Time.time of the last load started.
    /// </summary>
    private float LastLoadTime = 0;
    private bool isLoading = false;
    private string _hash = string.Empty;

    private Dictionary<int, int> _config = new Dictionary<int, int>();
    private Dictionary<int, int> _scores2star = new Dictionary<int, int>();
    private Dictionary<int, int> _scores3star = new Dictionary<int, int>();
    private Dictionary<int, int> _bombPhases = new Dictionary<int, int>();

    private string path = "https://www.gamestudio.example/junglemash/levels/";
    private string secret = "YOUR_LEVEL_CONFIG_SECRET";
    /// <summary>
    /// Per-run random value sent with each request and mixed into the hash check.
    /// </summary>
    private string _seed = string.Empty;

    private float RefreshInterval = 600; //10 min

    void Awake()
    {
        if (current == null)
        {
            current = this;
            DontDestroyOnLoad(current);
            _seed = JMUtil.GenerateUniqueId(16);
            LoadData();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void LoadData()
    {
        if (isLoading == true)
            return;

        // Example: a load started at 30 s blocks further loads until Time.time passes 630.
        if (LastLoadTime == 0 || Time.time > LastLoadTime + RefreshInterval)
        {
            isLoading = true;
            LastLoadTime = Time.time;
            StartCoroutine(_LoadData());
        }
    }

    /// <summary>
    /// Returns -1 before an accepted load or for a level with no valid entry; the three getters
    /// below follow the same rule.
    /// </summary>
    public int GetMoves(int _levelNumber)
    {
        if (IsLoaded == false)
            return -1;

        if (_config.ContainsKey(_levelNumber))
        {
            return _config[_levelNumber];
        }
        else
        {
            return -1;
        }
    }

    public int Get2StarScore(int _levelNumber)
    {
        if (IsLoaded == false)
            return -1;

        if (_scores2star.ContainsKey(_levelNumber))
        {
            return _scores2star[_levelNumber];
        }
        else
        {
            return -1;
        }
    }

    public int Get3StarScore(int _levelNumber)
    {
        if (IsLoaded == false)
            return -1;

        if (_scores3star.ContainsKey(_levelNumber))
        {
            return _scores3star[_levelNumber];
        }
        else
        {
            return -1;
        }
    }

    public int GetBombPhase(int _levelNumber)
    {
        if (IsLoaded == false)
            return -1;

        if (_bombPhases.ContainsKey(_levelNumber))
        {
            return _bombPhases[_levelNumber];
        }
        else
        {
            return -1;
        }
    }

    private IEnumerator _LoadData()
    {
        WWWForm form = new WWWForm();
        form.AddField("seed", _seed);
        form.AddField("version", LevelFactory.version);
        form.AddField("platform", JMUtil.GetPlatformTitle());
        form.AddField("jmid", JMUtil.GetDeviceId());
        form.AddField("advertid", JMUtil.GetAdvertisingId());
        form.AddField("vendorid", JMUtil.GetVendorId());

        // Version 12 would request v12.php; the query adds a random int from 0 to 3999, as
        // Random.Range excludes its int max.
        WWW www = new WWW(path + "v" + LevelFactory.version + ".php?s=" + UnityEngine.Random.Range(0, 4000), form);
        yield return www;

        // On a network error or empty body Parse is skipped, so the check below runs on whatever
        // version, hash and error flag are left from before.
        if (string.IsNullOrEmpty(www.error) && www.text != string.Empty)
        {
            IsLoaded = false;
            Parse(www.text);
        }

        // On failure the dictionaries keep what Parse built, but the getters still return -1
        // because IsLoaded is false.
        if (_hash == JMUtil.MD5(ConfigVersion + secret + _seed) && _error == false)
        {
            IsLoaded = true;
        }
        else
        {
            ConfigVersion = string.Empty;
            IsLoaded = false;
        }

        isLoading = false;
        yield return null;
    }

    private void Parse(string _data)
    {
        // Everything is reset first, so nothing from an earlier load survives a new parse.
        _error = false;
        ConfigVersion = string.Empty;
        _hash = string.Empty;
        _config = new Dictionary<int, int>();
        _scores2star = new Dictionary<int, int>();
        _scores3star = new Dictionary<int, int>();
        _bombPhases = new Dictionary<int, int>();

        try
        {
            XmlTextReader _xml = new System.Xml.XmlTextReader(new StringReader(_data));
            _xml.XmlResolver = null;

            while (_xml.Read())
            {
                if (_xml.Name == "version")
                {
                    ConfigVersion = _xml.ReadString();
                }

                if (_xml.Name == "hash")
                {
                    _hash = _xml.ReadString();
                }

                if (_xml.Name == "level")
                {
                    // Missing or non-numeric attributes stay 0, which the checks below treat as
                    // absent.
                    int _levelNumber = 0;
                    int _score2 = 0;
                    int _score3 = 0;
                    int _bombPhase = 0;

                    while (_xml.MoveToNextAttribute())
                    {
                        if (_xml.Name == "number")
                        {
                            _levelNumber = StrToInteger(_xml.Value);
                        }

                        if (_xml.Name == "score2")
                        {
                            _score2 = StrToInteger(_xml.Value);
                        }

                        if (_xml.Name == "score3")
                        {
                            _score3 = StrToInteger(_xml.Value);
                        }

                        if (_xml.Name == "phase")
                        {
                            _bombPhase = StrToInteger(_xml.Value);
                        }
                    }

                    // Example: <level number="5" score2="1200" phase="3">25</level> stores 25
                    // moves, a 1200 two-star score and phase 3 for level 5, and no three-star
                    // entry.
                    int _moves = StrToInteger(_xml.ReadString());

                    if (_levelNumber != 0 && _moves > 0)
                    {
                        // Add throws on a repeated level number, which the catch turns into a
                        // rejected load.
                        _config.Add(_levelNumber, _moves);

                        if (_score2 > 0)
                            _scores2star.Add(_levelNumber, _score2);

                        if (_score3 > 0)
                            _scores3star.Add(_levelNumber, _score3);

                        if (_bombPhase > 0)
                            _bombPhases.Add(_levelNumber, _bombPhase);
                    }
                }
            }
              
        }
        catch (Exception) 
        {
            _error = true;
        }
    }

    /// <summary>
    /// TryParse leaves the out value at 0 on failure, so null, empty or non-numeric text gives 0.
    /// </summary>
    private int StrToInteger(string _strInt)
    {
        int _int = 0;
        int.TryParse(_strInt, out _int);
        return _int;
    }
}
