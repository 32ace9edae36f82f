/*
 * Keeps a local SQLite store of levels, stages, solutions, products, app settings, version stamps,
 * localization strings and per-level player stats, and exchanges parts of it with a server through
 * checksummed form posts. The constructor must run first: it puts a writable copy of the bundled
 * database in the persistent data folder if none is there, then opens the one connection every
 * other method uses. Each sync method posts a stamp and the user id. Its callback stores the
 * returned stamp under a channel name in the Version table, then writes the returned rows. Player
 * progress flows the other way: stat changes are written locally, flagged uploaded=0, posted, and
 * flagged uploaded=1 when the server answers without error.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using System.IO;
using SQLite4Unity3d;
using System.Linq;
using SimpleJSON;

using Stores;


/// <summary>
/// Solution sync and stage unlock checks call through DigIt.GameManager.instance.localDB rather
/// than this, so they act on whichever instance that global holds.
/// </summary>
public class LocalDB
{
    /// <summary>
    /// Opened once in the constructor with read-write and create flags; every query, insert and
    /// update here goes through it.
    /// </summary>
    private SQLiteConnection _connection;
    private string databaseName;

    /// <summary>
    /// Set in DidLogin from the 2 bit of the server's admin_level.
    /// </summary>
    public bool isAdmin;
    /// <summary>
    /// Set in DidLogin from the 1 bit of admin_level; when true, stage and level listings also
    /// include pre-release rows (state 1).
    /// </summary>
    public bool isBetaTester;
    /// <summary>
    /// Sent with every server post and replaced by DidLogin. InsertNewLevel and the
    /// FindNext/FindPrev level lookups read it with int.Parse, so it must hold digits when those
    /// run.
    /// </summary>
    public string user_id = "0";

    /// <summary>
    /// The constructor sets this to 2, so that is the value product sync, sign-in and device-token
    /// posts send.
    /// </summary>
    public int device_type = 1; // 1=iphone, 2=android

    /// <summary>
    /// persistentPath is the file the connection opens; streamingPath is only read when that file
    /// has to be created.
    /// </summary>
    private string streamingPath, persistentPath;

    #region tables

    /// <summary>
    /// One row per sync channel name ("levels", "solutions", "stages", "products", "app_config"),
    /// holding the last_sync stamp the server returned for it.
    /// </summary>
    public class Version
    {

        public Version()
        {
        }

        [PrimaryKey]
        public string name { get; set; }
        public string last_change { get; set; }

    }
      
    /// <summary>
    /// Lookups and updates use the key and language pair together; val holds the text.
    /// </summary>
    public class LocalizationLanguage
    {
        // language ad key must be unique to each other
        [PrimaryKey]
        public string key { get; set; }
        [PrimaryKey]
        public string language { get; set; }
        public string val{ get; set; }    
    }

    /// <summary>
    /// A level row. leveldata holds JSON that GetLevelDataForID parses into LevelData, and
    /// sort_order places the level within its stage.
    /// </summary>
    public class Level
    {
        public Level()
        {
        }

        [PrimaryKey]
        public int id { get; set; }
        public int stage_id { get; set; }
        /// <summary>
        /// Compared with &gt;= when finding the next level, so another level with an equal
        /// sort_order also counts as next; only the current id is excluded.
        /// </summary>
        public float sort_order { get; set; }
        /// <summary>
        /// Player id of the author; the FindNext/FindPrev level lookups filter on it to list the
        /// current player's own levels.
        /// </summary>
        public int creator { get; set; }
        public string last_change { get; set; }
        public int state { get; set; } // 0 = testLevel, 1 = uploaded, 2 = Approved
        public string leveldata { get; set; }
        public int uploaded { get; set; } // 0 if not uploaded, 1 if uploaded

        public override string ToString()
        {
            return string.Format("[level id: Id={0}, creator={1}]", id, creator);
        }


    }

    /// <summary>
    /// At most one solution per level, keyed by level_id; solution is JSON that GetLevelDataForID
    /// parses into Solution.
    /// </summary>
    public class LevelSolution
    {
        public LevelSolution()
        {
        }

        [PrimaryKey]
        public int level_id { get; set; }
        public string solution { get; set; }
        public string last_change { get; set; }
        public int uploaded { get; set; } // 0 if not uploaded, 1 if uploaded


    }

    /// <summary>
    /// The code treats stage ids as consecutive: the stage after a stage is looked up as its id +
    /// 1.
    /// </summary>
    public class Stage
    {
        public Stage()
        {
        }

        [PrimaryKey]
        public int id { get; set; }
        public string title { get; set; }
        public string last_change { get; set; }
        public int state { get; set; } // 0 = testLevel, 1 = pre-release, 2 = Approved
        public int theme_index { get; set; }
        public string stagedata { get; set; }
        /// <summary>
        /// Compared with the player score in CheckUnlockStages; a score equal to this value is
        /// enough.
        /// </summary>
        public int required_score_to_unlock { get; set; }

        public override string ToString()
        {
            return string.Format("[stage id: Id={0}", id);
        }
    }
    /// <summary>
    /// Key-value settings that SyncAppConfigSucceeded replaces wholesale. Its positional INSERT
    /// relies on the column order prop, then val.
    /// </summary>
    public class app_config
    {
        public app_config()
        {
        }

        [PrimaryKey]
        public string prop { get; set; }
        public string val { get; set; }

    }

    /// <summary>
    /// Pack settings. Product sync only updates packs whose pack_name already has a row here.
    /// </summary>
    public class Product
    {

        public Product()
        {
        }

        [PrimaryKey]
        public string pack_name { get; set; }
        public string product_id { get; set; }
        public int solutions { get; set; }
        public int rewarded_video { get; set; }
    }
    #endregion

    /// <summary>
    /// databaseName must name a file packaged in the app's streaming assets. On the first run that
    /// file is read and written to persistentDataPath. Later runs open the existing copy, so stored
    /// progress survives and a newer packaged file does not replace it.
    /// </summary>
    public LocalDB(string databaseName, string user_id)
    {
        this.databaseName = databaseName;

        this.user_id = user_id;

        streamingPath = string.Format("Assets/StreamingAssets/{0}", databaseName);
        persistentPath = string.Format("{0}/{1}", Application.persistentDataPath, databaseName);

        bool wasCopiedFromStreamingAssets = false;
        // This is the value that product sync, sign-in and device-token posts report.
        device_type = 2;
        
        persistentPath = Application.persistentDataPath + "/" + databaseName;
        
        // The jar:file URL points inside the app package. WWW can read from there, which is why
        // the copy below uses WWW rather than file APIs.
        streamingPath = "jar:file://" + Application.dataPath+ "!/assets/" + this.databaseName;
		
        
        if(File.Exists(streamingPath))
        {
            Debug.Log("LocalDB: db was NOT in streamingPath");
        }
        else
        {
            Debug.Log("LocalDB: db was in streamingPath");


        }
        Debug.Log("LocalDB: streamingPath:"+streamingPath);
        Debug.Log("LocalDB: PersistentPath:"+persistentPath);
        // Copies only when no writable copy exists, so data already stored in it is kept across
        // launches.
        if (!File.Exists(persistentPath))
        {
            wasCopiedFromStreamingAssets = true;
            Debug.Log("LocalDB: db was not in persistentPath, copy now!");
            
            // The following loop blocks the calling thread until the read finishes, so the
            // constructor returns only after the bytes, if any, are available.
            WWW www = new WWW(streamingPath);
            
            while (!www.isDone) {}; // Wait for the file to be read.
            Debug.Log("LocalDB: db loaded");
            // A null or empty read skips the write. The Create flag below then makes a new empty
            // database at persistentPath instead.
            if (www.bytes != null && www.bytes.Length > 0) {
                Debug.Log("LocalDB: bytes:"+www.bytes.Length);
                // A failed write is only logged and construction continues with whatever is at
                // persistentPath.
                try
                {
                    // Copy the file to the writable directory.
                    using (FileStream fs = new FileStream(persistentPath, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(www.bytes, 0, www.bytes.Length);
                    }
                }
                catch(System.Exception e)
                {
                    Debug.Log("LocalDB: Copy Fail with Exception "+e);
                }
            }
			else
			{
				Debug.Log("LocalDB: Could not load DataBase from streaming assets");
			}
            Debug.Log("LocalDB: db written");
        }
        else
        {
            Debug.Log("LocalDB: db was found in persistentPath");
        }
        

        // ReadWrite | Create opens the copied file, or creates an empty one when no copy was made.
        _connection = new SQLiteConnection(persistentPath, SQLite4Unity3d.SQLiteOpenFlags.ReadWrite | SQLite4Unity3d.SQLiteOpenFlags.Create, false);
        

		// Stores a fixed early timestamp as last_login, which SignIn sends, so the first sign-in
		// after a fresh copy reports an old login.
		if(wasCopiedFromStreamingAssets)
		{
            // we want them to sync because default solving is do not sync

            PlayerPrefs.SetString("last_login", "2019-01-01 10:00:00");
        }

	}
    
    /// <summary>
    /// Returns at once; the reply is handled later in SyncLevelsSucceeded, so rows change after
    /// this call returns.
    /// </summary>
    public void SyncLevels(string last_sync)
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("last_sync", last_sync);
        form.AddField("user_id", user_id);

        RSPostServer.Post(GameGlobals.server_url + "sync_levels.php", form, SyncLevelsSucceeded);
    }

    /// <summary>
    /// Acts only when error is 0 and status is 1; any other reply leaves both the stamp and the
    /// rows untouched. The new stamp is saved before the rows are written.
    /// </summary>
    void SyncLevelsSucceeded(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;
        if (error == 0)
        {
            int status = json["status"].AsInt;
            if (status == 1)
            {
                string last_sync = json["last_sync"];
                UpdateVersion("levels", last_sync);

                for (int i = 0; i < json["levels"].Count; i++)
                {
                    JSONNode n = json["levels"][i];

                    // Every returned row is upserted through UpdateLevel with uploaded 1, marking
                    // server copies as matching the server. The (int) casts use SimpleJSON's node
                    // conversion.
                    UpdateLevel((int)n["id"], (int)n["stage_id"], n["sort_order"].AsFloat, n["creator"].AsInt, n["last_change"], n["state"].AsInt, n["leveldata"], 1);
                }
            }
        }
    }

    public void SyncSolutions(string last_sync)
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("last_sync", last_sync);
        form.AddField("user_id", user_id);

        RSPostServer.Post(GameGlobals.server_url + "sync_solutions.php", form, SyncSolutionsSucceeded);
    }
    /// <summary>
    /// Same reply shape as level sync, with the rows under "solutions".
    /// </summary>
    void SyncSolutionsSucceeded(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;
        if (error == 0)
        {
            int status = json["status"].AsInt;
            if (status == 1)
            {
                string last_sync = json["last_sync"];
                UpdateVersion("solutions", last_sync);

                for (int i = 0; i < json["solutions"].Count; i++)
                {
                    JSONNode n = json["solutions"][i];

                    // Passing uploaded 1 marks the stored solution as matching the server.
                    DigIt.GameManager.instance.localDB.UpdateSolution( n["level_id"].AsInt, n["solution"], n["last_change"], 1);
                }
            }
        }
    }

    /// <summary>
    /// Posts the given stamp and user id; SyncStagesSucceeded handles the reply.
    /// </summary>
    public void SyncStages(string last_sync)
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("last_sync", last_sync);
        form.AddField("user_id", user_id);

        RSPostServer.Post(GameGlobals.server_url + "sync_stages.php", form, SyncStagesSucceeded);
    }

    void SyncStagesSucceeded(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;
        if (error == 0)
        {
            int status = json["status"].AsInt;
            if (status == 1)
            {
                string last_sync = json["last_sync"];
                UpdateVersion("stages", last_sync);

                for (int i = 0; i < json["stages"].Count; i++)
                {
                    JSONNode n = json["stages"][i];

                    // Each returned stage is inserted, or overwritten by id with all of its
                    // columns.
                    UpdateStage((int)n["id"], (string)n["title"], (string)n["last_change"], n["state"].AsInt, n["theme_index"].AsInt, (string)n["stagedata"], n["required_score_to_unlock"].AsInt);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other syncs, this post also includes device_type.
    /// </summary>
    public void SyncProducts(string last_sync)
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("last_sync", last_sync);
        form.AddField("user_id", user_id);
        form.AddField("device_type", device_type);


        RSPostServer.Post(GameGlobals.server_url + "sync_products.php", form, SyncProductsSucceeded);
    }

    void SyncProductsSucceeded(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;
        if (error == 0)
        {
            int status = json["status"].AsInt;
            if (status == 1)
            {
                string last_sync = json["last_sync"];
                UpdateVersion("products", last_sync);

                for (int i = 0; i < json["products"].Count; i++)
                {
                    JSONNode n = json["products"][i];

                    string pack_name = n["pack_name"];
                    string product_id = n["product_id"];
                    int solutions = n["solutions"].AsInt;
                    int rewarded_video = n["rewarded_video"].AsInt;

                    // An UPDATE that matches no pack_name changes nothing and inserts nothing, so
                    // a pack missing from the local table is ignored. The two strings are bound to
                    // the ? marks in the order product_id, pack_name.
                    string q = "UPDATE Product SET product_id=?, solutions="+solutions+", rewarded_video="+rewarded_video+" WHERE pack_name=?";
                    ExecuteNonQuery(q, product_id, pack_name);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the pack has no row.
    /// </summary>
    public Product GetProduct(string pack_name)
    {
        return _connection.Table<Product>().Where(x => x.pack_name == pack_name).FirstOrDefault();
    }


    /// <summary>
    /// Creates a level authored by the current user with no leveldata or last_change and uploaded
    /// 0. Inserting an id that already exists fails on the primary key.
    /// </summary>
    public void InsertNewLevel(int level_id, int stage_id, float sort_order, int state)
    {
        int creator = int.Parse(user_id);
        _connection.InsertAll(new[]{new Level(){id = level_id, stage_id = stage_id, sort_order = sort_order, creator = creator, state = state, uploaded = 0 }});
    }

    /// <summary>
    /// Upsert by id: inserts when GetLevelForID finds nothing, otherwise rewrites every column but
    /// id. The ? marks bind sort_order, last_change and leveldata in that order.
    /// </summary>
    public void UpdateLevel(int level_id, int stage_id, float sort_order, int creator, string last_change, int state, string leveldata, int uploaded)
    {
        Level l = GetLevelForID(level_id);

        if (l == null)
        {
            _connection.InsertAll(new[]{
                    new Level(){id = level_id, stage_id = stage_id, sort_order = sort_order, creator = creator, last_change = last_change, state = state, leveldata = leveldata, uploaded=1 }});
        }
        else
        {
            string q = "UPDATE Level SET stage_id=" + stage_id + ", sort_order=?, creator=" + creator + ", last_change=?, state=" + state + ", leveldata=?, uploaded=" + uploaded + " WHERE id=" + level_id;
            ExecuteNonQuery(q, sort_order, last_change, leveldata);
        }
    }

    /// <summary>
    /// Changes only leveldata and the uploaded flag. A missing level is logged and stays absent
    /// rather than being created.
    /// </summary>
    public void UpdateLevelData(int level_id, string leveldata, int uploaded)
    {
        Level l = GetLevelForID(level_id);

        if (l == null)
        {
            Debug.Log("UpdateLevel " + level_id + " was not in db");
            return;
        }
        else
        {
            string q = "UPDATE Level SET leveldata=?, uploaded=" + uploaded + " WHERE id=" + level_id;
            ExecuteNonQuery(q, leveldata);
        }
    }

    /// <summary>
    /// Upsert keyed by level_id. The caller's uploaded flag is written in both branches; the ?
    /// marks bind last_change, then solution.
    /// </summary>
    public void UpdateSolution(int level_id, string solution, string last_change, int uploaded)
    {
        LevelSolution l = GetLevelSolution(level_id);

        if (l == null)
        {

            _connection.InsertAll(new[]{
                    new LevelSolution(){level_id = level_id, solution = solution, last_change = last_change, uploaded=uploaded }});
        }
        else
        {
            string q = "UPDATE LevelSolution SET last_change=?, solution=?, uploaded="+uploaded+" WHERE level_id=" + level_id;
            ExecuteNonQuery(q, last_change, solution);
        }
    }

    /// <summary>
    /// Upsert by stage id. The three ? marks bind title, last_change and stagedata in that order.
    /// </summary>
    public void UpdateStage(int stage_id, string title, string last_change, int state, int theme_index, string stagedata, int required_score_to_unlock)
    {
        Stage l = GetStageForID(stage_id);

        if (l == null)
        {
            _connection.InsertAll(new[]{
                    new Stage(){id = stage_id, title=title, last_change = last_change, state = state, theme_index=theme_index, stagedata = stagedata, required_score_to_unlock=required_score_to_unlock }});
        }
        else
        {
            string q = "UPDATE Stage SET title=?, last_change=?, state=" + state + ", theme_index=" + theme_index + ", required_score_to_unlock=" + required_score_to_unlock + ", stagedata=?  WHERE id=" + stage_id;
            ExecuteNonQuery(q, title, last_change, stagedata);
        }
    }

    /// <summary>
    /// Returns null when no row matches. FindNextLevelIDInStage, NextStageWillBeUnlocked and
    /// GetNameOfLevel read its fields directly, so they need an id that exists.
    /// </summary>
    public Level GetLevelForID(int level_id)
    {
        return _connection.Table<Level>().Where(x => x.id == level_id).FirstOrDefault();
    }

  
    /// <summary>
    /// Parses a level's JSON into LevelData and attaches its stored solution. A missing id falls
    /// back to level 1000, and level_id then refers to that fallback in every later step. Example:
    /// asking for 42 with no row loads level 1000, checks the parsed id against 1000, and reads
    /// level 1000's solution.
    /// </summary>
    public LevelData GetLevelDataForID(int level_id)
    {
        Level l = _connection.Table<Level>().Where(x => x.id == level_id).FirstOrDefault();
        if (l == null)
        {
            Debug.Log("problem, level not found:" + level_id);
            level_id = 1000;
            l = _connection.Table<Level>().Where(x => x.id == level_id).FirstOrDefault();
        }


        // A null parse result is replaced by a new LevelData built from the id. A parsed level_id
        // of 0 is filled in from the requested id, while a different nonzero id is only logged and
        // kept.
        LevelData leveldata = JsonUtility.FromJson<LevelData>(l.leveldata);
        if (leveldata != null && leveldata.level_id != level_id)
        {
            Debug.Log("level_id mismatch:" + level_id+" "+leveldata.level_id);
        }
        if (leveldata == null)
        {
            leveldata = new LevelData(level_id, 0);
        }
        if (leveldata.level_id == 0)
        {
            leveldata.level_id = level_id;
        }

        // The solution comes from the separate LevelSolution table, so when one exists it replaces
        // whatever solution the level JSON produced.
        LevelSolution sol = GetLevelSolution(level_id);
        if(sol != null)
        {
            leveldata.solution = JsonUtility.FromJson<Solution>(sol.solution);
        }
        return leveldata;
    }

    /// <summary>
    /// Returns the stage only for approved levels (state 2); other states and missing levels give
    /// 0.
    /// </summary>
    public int GetStageIDforLevel(int level_id)
    {
        Level l = GetLevelForID(level_id);
        if (l != null)
        {
            if (l.state == 2)
            {
                return l.stage_id;
            }
        }
        return 0;
    }

    public Stage GetStageForID(int stage_id)
    {
        return _connection.Table<Stage>().Where(x => x.id == stage_id).FirstOrDefault();
    }


    /// <summary>
    /// Finds the level with the lowest sort_order at or above the current one in the same stage,
    /// any state, excluding the current id. Example: sort orders 1, 2 and 2.5 with the current
    /// level at 2 give the 2.5 level. When none is left and checkNextStage is true, it looks at
    /// stage id + 1. It returns that stage's first level only if the stage is approved; every other
    /// outcome is 0.
    /// </summary>
    public int FindNextLevelIDInStage(int level_id, bool checkNextStage)
    {
        Level level = GetLevelForID(level_id);
        Level nextLevel = _connection.Table<Level>().Where(x => x.stage_id == level.stage_id && x.sort_order >= level.sort_order && x.id != level_id).OrderBy(x => x.sort_order).FirstOrDefault();

        if (nextLevel == null)
        {
            Debug.Log("solved last level in stage");
            if (!checkNextStage)
            {
                return 0;
            }
            int next_stage_id = level.stage_id + 1;
            Stage nextStage = GetStageForID(next_stage_id);
            if (nextStage == null)
            {
                return 0;
            }
            if (nextStage.state != 2)
            {
                return 0;
            }
            else
            {
                // sort_order >= 0 keeps levels with a negative sort order from being chosen as a
                // stage's first level; the same filter appears wherever a first level is looked
                // up.
                Level firstLevel = _connection.Table<Level>().Where(x => x.stage_id == nextStage.id && x.sort_order >= 0).OrderBy(x => x.sort_order).FirstOrDefault();

                if(firstLevel != null)
                {
                    return firstLevel.id;
                }
            }
            return 0;
        }
        return nextLevel.id;
    }
    /// <summary>
    /// Starts from the player's current level in playerData. Returns stage id + 1 only when the
    /// current level is the last in its stage and all of these hold: the next stage is approved, or
    /// pre-release for a beta tester; it has a first level; that level isn't solved yet. Example:
    /// on the last level of stage 3, with stage 4 approved and its first level unsolved, the result
    /// is 4; otherwise it is 0.
    /// </summary>
    public int NextStageWillBeUnlocked()
    {
        
        int level_id = DigIt.GameManager.instance.playerData.level_id;
        Level level = GetLevelForID(level_id);

        Level nextLevel = _connection.Table<Level>().Where(x => x.stage_id == level.stage_id && x.sort_order >= level.sort_order && x.id != level_id).OrderBy(x => x.sort_order).FirstOrDefault();
        
        if (nextLevel == null)
        {
            Debug.Log("level.stage_id=" + level.stage_id);
            int next_stage_id = level.stage_id + 1;
            Debug.Log("next_stage_id=" + next_stage_id);
            Stage nextStage = GetStageForID(next_stage_id);
            if (nextStage == null)
            {
                return 0;
            }
            // Only states 1 and 2 pass; 0 and anything above 2 give 0.
            if (nextStage.state < 1 || nextStage.state > 2)
            {
                return 0;
            }
            else
            {
                if (nextStage.state == 1 && !isBetaTester)
                {
                    return 0;
                }
                Level firstLevel = _connection.Table<Level>().Where(x => x.stage_id == nextStage.id && x.sort_order >= 0).OrderBy(x => x.sort_order).FirstOrDefault();
                if (firstLevel == null)
                {
                    return 0;
                }
                else
                {
                    // No stats row is treated the same as not solved.
                    LevelStats lstats = GetLevelStats(firstLevel.id);
                    if (lstats == null)
                    {
                        return next_stage_id;
                    }
                    if (lstats.solved == 1)
                    {
                        return 0;
                    }

                    return next_stage_id;

                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Steps through the current player's own levels that aren't approved (state below 2), by
    /// ascending id. When nothing follows, it returns the input id unchanged, so an unchanged value
    /// marks the end.
    /// </summary>
    public int FindNextLevelByMe(int level_id)
    {
        int creator_id = int.Parse(user_id);
        Level nextLevel = _connection.Table<Level>().Where(x => x.creator == creator_id && x.id > level_id && x.state < 2).OrderBy(x => x.id).FirstOrDefault();

        if (nextLevel == null)
        {
            return level_id;
        }
        return nextLevel.id;

    }
    /// <summary>
    /// Mirror of FindNextLevelByMe that steps down by id, ordering descending so the nearest lower
    /// id comes first.
    /// </summary>
    public int FindPrevLevelByMe(int level_id)
    {
        int creator_id = int.Parse(user_id);
        Level nextLevel = _connection.Table<Level>().Where(x => x.creator == creator_id && x.id < level_id && x.state < 2).OrderByDescending(x => x.id).FirstOrDefault();

        if (nextLevel == null)
        {
            return level_id;
        }
        return nextLevel.id;

    }


    /// <summary>
    /// Returns null when the level has no stored solution.
    /// </summary>
    public LevelSolution GetLevelSolution(int level_id)
    {
        return _connection.Table<LevelSolution>().Where(x => x.level_id == level_id).FirstOrDefault();
    }

    /// <summary>
    /// Unlike the other syncs, this reads its own stamp from the Version table instead of taking
    /// one as a parameter.
    /// </summary>
    public void SyncAppConfig()
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("last_sync", GetVersion("app_config"));
        form.AddField("user_id", user_id);
        RSPostServer.Post(GameGlobals.server_url + "sync_app_config.php", form, SyncAppConfigSucceeded);
    }

    /// <summary>
    /// On status 1 the table is emptied and refilled from the reply. With error 0 and any other
    /// status the rows are kept. DidSyncAppCongig is called in both of those cases, but not when
    /// error is nonzero.
    /// </summary>
    void SyncAppConfigSucceeded(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;
        if (error == 0)
        {
            int status = json["status"].AsInt;
            if (status == 1)
            {
                string last_sync = json["last_sync"];
                UpdateVersion("app_config", last_sync);

                // first purge all
                ExecuteNonQuery("DELETE FROM app_config");

                // Builds one multi-row INSERT with a (?,?) group per entry and collects the values
                // in the same order. Example: two entries give VALUES (?,?),(?,?) with four args.
                // Each entry is read by position, with index 0 as prop and index 1 as val. With no
                // entries the statement has no value groups; the error is only logged and the
                // table stays empty.
                string q = "INSERT INTO app_config VALUES ";
                List<object> args = new List<object>();
                for (int i = 0; i < json["app_config"].Count; i++)
                {
                    if (i > 0)
                    {
                        q += ",";
                    }
                    q += "(";
                    JSONNode entry = json["app_config"][i];
                    q += "?,?)";
                    args.Add((string)entry[0]);
                    args.Add((string)entry[1]);
                }
                ExecuteNonQuery(q, args.ToArray());
                Debug.Log("app_config was updated");
            }
            else
            {
                Debug.Log("app_config was up to date");
            }

            DigIt.GameManager.instance.DidSyncAppCongig();
        }
    }

    /// <summary>
    /// Returns an empty string when the key has no row, so a missing key and a stored empty value
    /// look the same to callers.
    /// </summary>
    public string GetAppConfigString(string prop)
    {
        app_config c = _connection.Table<app_config>().Where(x => x.prop == prop).FirstOrDefault();
        if (c == null)
        {
            return string.Empty;
        }
        return c.val;
    }

    // get an app config prop. If it does not exist, return the default value
    public int GetAppConfigInt(string prop, int defaultValue = 0)
    {
        // The default covers only a missing key; a stored value that isn't an integer makes
        // int.Parse throw.
        app_config c = _connection.Table<app_config>().Where(x => x.prop == prop).FirstOrDefault();
        if (c == null)
        {
            return defaultValue;
        }
        return int.Parse(c.val);
    }

    /// <summary>
    /// Runs a statement without parameters. Any exception is logged and swallowed, so callers can't
    /// tell that a write failed.
    /// </summary>
    public void ExecuteNonQuery(string query)
    {
        SQLiteCommand com = _connection.CreateCommand(query);
        try
        {
            com.ExecuteNonQuery();
        }
        catch (System.Exception e)
        {
            Debug.LogError("MySQL error: " + e);
        }
    }

    /// <summary>
    /// Binds args to the ? marks in order; errors are logged and swallowed the same way.
    /// </summary>
    private void ExecuteNonQuery(string query, params object[] args)
    {
        SQLiteCommand com = _connection.CreateCommand(query, args);
        try
        {
            com.ExecuteNonQuery();
        }
        catch (System.Exception e)
        {
            Debug.LogError("MySQL error: " + e);
        }
    }

    public void ResetDB()
    {
    }

    /// <summary>
    /// Returns approved stages for everyone, plus pre-release (state 1) ones for beta testers. The
    /// query is deferred and runs when it is enumerated.
    /// </summary>
    public IEnumerable<Stage> GetStages()
    {
        if (isBetaTester)
        {
            return _connection.Table<Stage>().Where(x => x.state == 2 || x.state == 1);
        }
        return _connection.Table<Stage>().Where(x => x.state == 2);
    }

    /// <summary>
    /// Applies the same visibility rule to the levels of one stage, ordered by sort_order.
    /// </summary>
    public IEnumerable<Level> GetStageLevels(int stage_id)
    {
        if (isBetaTester)
        {
            return _connection.Table<Level>().Where(x => x.stage_id == stage_id && (x.state == 2 || x.state == 1)).OrderBy(x => x.sort_order);
        }
        return _connection.Table<Level>().Where(x => x.stage_id == stage_id && x.state == 2).OrderBy(x => x.sort_order);
     }

    /// <summary>
    /// Returns null when the level has no stats row yet.
    /// </summary>
    public LevelStats GetLevelStats(int level_id)
    {
        LevelStats ls = _connection.Table<LevelStats>().Where(x => x.level_id == level_id).FirstOrDefault();
        return ls;
    }
    /// <summary>
    /// Creates a zeroed row on first use, so the stat methods below can always run an UPDATE by
    /// level_id.
    /// </summary>
    public LevelStats GetOrCreateLevelStats(int level_id)
    {
        LevelStats ls = _connection.Table<LevelStats>().Where(x => x.level_id == level_id).FirstOrDefault();
        if (ls == null)
        {
            ls = new LevelStats { level_id = level_id, unlocked = 0, solved = 0 };
            _connection.InsertAll(new[]{ls});
        }
        return ls;
    }

    /// <summary>
    /// For each visible stage whose required score the player has reached, unlocks the first level
    /// if it isn't unlocked yet. Example: a score of 12 unlocks stages that need 0 through 12 but
    /// not one that needs 15. DidSolveLevel calls it with the playerData score read after
    /// LevelSolved().
    /// </summary>
    private void CheckUnlockStages(int playerScore)
    {
        IEnumerable<Stage> stages = DigIt.GameManager.instance.localDB.GetStages();

        foreach (var stage in stages)
        {
            if (playerScore >= stage.required_score_to_unlock)
            {
                Level firstLevel = _connection.Table<Level>().Where(x => x.stage_id == stage.id && x.sort_order >= 0).OrderBy(x => x.sort_order).FirstOrDefault();
                if (firstLevel != null)
                {
                    LevelStats lstats = GetLevelStats(firstLevel.id);
                    if(lstats == null || lstats.unlocked == 0)
                    {
                        Debug.Log("unlock first level in stage:" + stage.id);
                        UnlockLevel(firstLevel.id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A stage counts as locked unless its first level has a stats row with unlocked nonzero; a
    /// stage without levels is locked.
    /// </summary>
    public bool IsStageLocked(int stage_id)
    {
        Level firstLevel = _connection.Table<Level>().Where(x => x.stage_id == stage_id && x.sort_order >= 0).OrderBy(x => x.sort_order).FirstOrDefault();
        if (firstLevel == null)
        {
            return true;
        }

        LevelStats lstats = GetLevelStats(firstLevel.id);
        if (lstats == null)
        {
            return true;
        }
        if (lstats.unlocked == 0)
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// Adds time only while the level is unsolved, and the float is truncated toward zero, so 2.9
    /// adds 2. The row is neither posted nor flagged pending here; the value travels with the next
    /// upload of this row.
    /// </summary>
    public void AddTimeSpent(int level_id, float timeSpent)
    {
        LevelStats lstats = GetOrCreateLevelStats(level_id);
        if (lstats.solved == 0)
        {
            lstats.time_spent += (int)timeSpent;
            string q = "UPDATE LevelStats SET time_spent=" + lstats.time_spent + " WHERE level_id=" + lstats.level_id;
            ExecuteNonQuery(q);
        }
    }

    /// <summary>
    /// Counts restarts only while the level is unsolved; like AddTimeSpent, this does not upload
    /// the row.
    /// </summary>
    public void DidRestartLevel(int level_id)
    {

        LevelStats lstats = GetOrCreateLevelStats(level_id);
        if (lstats.solved == 0)
        {
            lstats.restarts++;
            string q = "UPDATE LevelStats SET restarts=" + lstats.restarts + " WHERE level_id=" + lstats.level_id;
            ExecuteNonQuery(q);
        }
    }

    /// <summary>
    /// Returns true only on the first solve. A first solve sets solved and solved_times to 1,
    /// notifies playerData and rechecks stage unlocks; later solves only increase solved_times.
    /// Example: solved_times 3 becomes 4 and the result is false. Both paths then upload the stats.
    /// </summary>
    public bool DidSolveLevel(int level_id)
    {
        LevelStats lstats = GetOrCreateLevelStats(level_id);
        bool firstTime = false;
        if (lstats.solved == 0)
        {
            firstTime = true;
            lstats.solved = 1;
            lstats.solved_times = 1;

            string q = "UPDATE LevelStats SET solved=1, solved_times=1 WHERE level_id=" + lstats.level_id;
            Debug.Log("query:" + q);
            ExecuteNonQuery(q);

            DigIt.GameManager.instance.playerData.LevelSolved();
            CheckUnlockStages(DigIt.GameManager.instance.playerData.score);
        }
        else
        {
            lstats.solved_times++;

            string q = "UPDATE LevelStats SET solved_times="+lstats.solved_times+" WHERE level_id=" + lstats.level_id;
            ExecuteNonQuery(q);
        }
        UploadLevelStats(lstats);


        return firstTime;
    }

    /// <summary>
    /// Overwrites stars with the given value, lower or higher, then uploads the row.
    /// </summary>
    public void SetLevelStars(int level_id, int stars)
    {
        LevelStats lstats = GetOrCreateLevelStats(level_id);
        lstats.stars = stars;
        string q = "UPDATE LevelStats SET stars=" + stars + " WHERE level_id=" + lstats.level_id;
        ExecuteNonQuery(q);
        UploadLevelStats(lstats);
    }

    /// <summary>
    /// Posts directly to the server with no callback; nothing is stored locally.
    /// </summary>
    public void SetLevelRating(int level_id, int rating)
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("user_id", user_id);
        form.AddField("level_id", level_id);
        form.AddField("rating", rating);
        RSPostServer.Post(GameGlobals.server_url + "set_level_rating.php", form);
    }

    /// <summary>
    /// Repeat calls do nothing: an already unlocked level is neither rewritten nor uploaded again.
    /// </summary>
    public void UnlockLevel(int level_id)
    {
        Debug.Log("Unlock level:" + level_id);
        LevelStats lstats = GetOrCreateLevelStats(level_id);
        if (lstats == null)
        {
            return;
        }
        if (lstats.unlocked > 0)
        {
            return;
        }
        lstats.unlocked = 1;
        Debug.Log("update lvl:" + lstats.ToString());
        string q = "UPDATE LevelStats SET unlocked=" + lstats.unlocked + " WHERE level_id=" + lstats.level_id;
        Debug.Log("query:" + q);
        ExecuteNonQuery(q);

        UploadLevelStats(lstats);
    }

    /// <summary>
    /// Resets unlocked, solved, time_spent and restarts but keeps solved_times, stars and
    /// solution_unlocked. The in-memory copy is reset to match before it is uploaded.
    /// </summary>
    public void LockLevel(int level_id)
    {
        Debug.Log("lock level:"+level_id);
         LevelStats lstats = GetOrCreateLevelStats(level_id);

         if (lstats == null)
         {
             return;
         }
         string q = "UPDATE LevelStats SET unlocked=0, solved=0, time_spent=0, restarts=0 WHERE level_id=" + lstats.level_id;
         ExecuteNonQuery(q);
         lstats.unlocked = lstats.solved = lstats.time_spent = lstats.restarts = 0;

         UploadLevelStats(lstats);
    }


    

    // check and upload level stats to server
    public void UploadLevelStats(LevelStats lvl)
    {
        
        // Flags the row as pending before posting. If the post fails or its reply has an error,
        // CheckLevelStatsToUpload picks the row up again; DidUploadLevelStats clears the flag. The
        // posted values come from lvl, so callers update its fields before calling.
        string q = "UPDATE LevelStats SET uploaded=0 WHERE level_id=" + lvl.level_id;
        ExecuteNonQuery(q);
        
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("user_id", user_id);
        form.AddField("level_id", lvl.level_id);
        form.AddField("unlocked", lvl.unlocked);
        form.AddField("solved", lvl.solved);
        form.AddField("solution_unlocked", lvl.solution_unlocked);
        form.AddField("time_spent", lvl.time_spent);
        form.AddField("restarts", lvl.restarts);
        form.AddField("solved_times", lvl.solved_times);
        form.AddField("stars", lvl.stars);
        RSPostServer.Post(GameGlobals.server_url + "set_levelstats.php", form, DidUploadLevelStats);  
    }

    /// <summary>
    /// Posts the skip to the server without a callback; nothing local changes.
    /// </summary>
    public void ReportLevelSkipped(int level_id)
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("user_id", user_id);
        form.AddField("level_id", level_id);
        form.AddField("skipped", 1);
        RSPostServer.Post(GameGlobals.server_url + "level_skipped.php", form);  
    }

    /// <summary>
    /// Marks the row named by the level_id echoed in the reply, not the one in the request form.
    /// </summary>
    void DidUploadLevelStats(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;
        if (error == 0)
        {
            int level_id = json["level_id"].AsInt;
            string q = "UPDATE LevelStats SET uploaded=1 WHERE level_id=" + level_id;
            ExecuteNonQuery(q);

        }
    }
    /// <summary>
    /// Re-sends rows still flagged pending. It returns once the counter passes 10, so one call
    /// posts at most 11 rows. Example: with 20 pending rows, 11 are posted and the rest wait for a
    /// later call.
    /// </summary>
    public void CheckLevelStatsToUpload()
    {
        IEnumerable<LevelStats> l = _connection.Table<LevelStats>().Where(x => x.uploaded == 0);
        int count = 0;
        foreach (var item in l)
        {
            UploadLevelStats(item);
            count++;
            if (count > 10)
            {
                return;
            }
        }
    }
    /// <summary>
    /// Result shape for the COUNT queries below; ExecuteQuery fills levelSum from the column alias
    /// of the same name.
    /// </summary>
    public class LevelSum
    {
        public LevelSum()
        {
        }

        public int levelSum { get; set; }
    }

    /// <summary>
    /// Counts solved levels that are approved and belong to approved stages; DidLogin uses this
    /// count as the player score. The loop returns the single row's count, or 0 if no row comes
    /// back.
    /// </summary>
    public int GetNumberOfSolvedLevels()
    {
        SQLiteCommand c = _connection.CreateCommand("SELECT COUNT(*) as levelSum FROM LevelStats INNER JOIN Level ON Level.id = LevelStats.level_id INNER JOIN Stage ON Stage.id=Level.stage_id WHERE Level.state = 2 AND Stage.state=2 AND solved=1");

        List<LevelSum> l = c.ExecuteQuery<LevelSum>();

        foreach(LevelSum r in l)
        {
            return r.levelSum;
        }
        return 0;
    }
    /// <summary>
    /// Counts approved levels in approved stages, with the same join as above but without stats.
    /// </summary>
    public int GetNumberOfStageLevels()
    {
        SQLiteCommand c = _connection.CreateCommand("SELECT COUNT(*) as levelSum FROM Level INNER JOIN Stage ON Stage.id=Level.stage_id WHERE Level.state=2 AND Stage.state=2");

        List<LevelSum> l = c.ExecuteQuery<LevelSum>();

        foreach (LevelSum r in l)
        {
            return r.levelSum;
        }
        return 0;
    }

    /// <summary>
    /// For an approved level in stage 1 or higher, returns the localized "Level" text, the stage id
    /// and the level's 1-based position by sort_order among the stage's approved levels. Example:
    /// the third approved level of stage 2 gives that text followed by "2 - 3". Any other level
    /// gets "Level ID: " and its raw id.
    /// </summary>
    public string GetNameOfLevel(int level_id)
    {
        Level current_level = GetLevelForID(level_id);

        if (current_level.state == 2 && current_level.stage_id >= 1)
        {
            IEnumerable<Level> levels = _connection.Table<Level>().Where(x => x.stage_id == current_level.stage_id && x.state == 2).OrderBy(x => x.sort_order);

            int n = 0;
            int res = 0;
            foreach (Level l in levels)
            {
                // n counts every level visited; res keeps the count at the current level, and
                // stays 0 if the level isn't found.
                n++;
                if (l.id == current_level.id)
                {
                    res = n;
                }
            }

            return LocalizationManager.GetLocalizedValue("Level", "Level") + " " + current_level.stage_id + " - " + res;
                
        }
        return "Level ID: "+level_id;
    }

    /// <summary>
    /// Returns the stored stamp for a sync channel. When none is stored it returns a fixed early
    /// timestamp, so the first sync asks for everything since then.
    /// </summary>
    public string GetVersion(string name)
    {
        Version v = _connection.Table<Version>().Where(x => x.name == name).FirstOrDefault();
        if (v != null)
        {
            return v.last_change;
        }
        return "2019-01-01 00:00:00";
    }


    /// <summary>
    /// Upsert keyed by channel name; the ? marks bind last_change, then name.
    /// </summary>
    public void UpdateVersion(string name, string last_change)
    {
        Version v = _connection.Table<Version>().Where(x => x.name == name).FirstOrDefault();

        if (v == null)
        {
            _connection.InsertAll(new[]{
                    new Version(){name=name, last_change=last_change}});

        
        }
        else
        {
            v.last_change = last_change;


            string q = "UPDATE Version SET last_change=? WHERE name=?";
            Debug.Log("query:" + q);
            ExecuteNonQuery(q, last_change, name);
        }
    }
		
  
    /// <summary>
    /// Returns null when the key and language pair has no row.
    /// </summary>
    public LocalizationLanguage GetLocalizationForKey(string key, string language)
    {
        return _connection.Table<LocalizationLanguage>().Where(x => x.key == key && x.language == language).FirstOrDefault();
    }

    /// <summary>
    /// Upsert keyed by the key and language pair; the ? marks bind val, key, language.
    /// </summary>
    public void UpdateLocalization(string key, string language, string val)
    {
        LocalizationLanguage l = GetLocalizationForKey(key, language);

        if (l == null)
        {
            _connection.InsertAll(new[]{
                    new LocalizationLanguage(){key = key, language=language, val = val}});
        
        }
        else
        {

            l.val = val;
        
            string q = "UPDATE LocalizationLanguage SET val=? WHERE key=? AND language=?";
            Debug.Log("query:" + q);
            ExecuteNonQuery(q, val, key, language);
        }
    }

    /// <summary>
    /// Posts identity, app and build versions, platform, region and the last_login stamp from
    /// PlayerPrefs, with a fixed fallback when none is stored. The reply goes to DidSignIn.
    /// </summary>
    public void SignIn()
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("user_id", user_id);
        form.AddField("version", Application.version);
        form.AddField("device_type", device_type);
        form.AddField("app_version", BuildSettings.instance.version);
        form.AddField("country_code", PreciseLocale.GetRegion());
        form.AddField("last_login", PlayerPrefs.GetString("last_login", "2019-03-21 10:00:00"));
        RSPostServer.Post(GameGlobals.server_url + "signin.php", form, DidSignIn);
    }


    /// <summary>
    /// With error 0, applies the user info first, then shows the alert if the reply has one.
    /// currentAlert is kept so AlertOkTapped can read its URL later.
    /// </summary>
    void DidSignIn(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;

        Debug.Log("Did login:" + json.ToString());
        if (error == 0)
        {
            DidLogin(json["userinfo"]);

            if (json["alert"] != null)
            {
                currentAlert = json["alert"];
                ShowAlert(currentAlert);
            }
        }
    }

    /// <summary>
    /// The score is computed last so that it counts the level stats just restored from the server.
    /// </summary>
    public void DidLogin(JSONNode userdata)
    {
        Debug.Log("Did login:" + userdata.ToString());
        user_id = userdata["user_id"];

        Debug.Log("DidLogin user_id:" + user_id);

        // Saved so the id is still available on the next launch.
        PlayerPrefs.SetString("user_id", user_id);

        int admin_level = userdata["admin_level"].AsInt;

		// The 2 bit of admin_level marks an admin and the 1 bit a beta tester. Example: 3 sets
		// both, and 2 sets only admin.
		isAdmin = ((admin_level & 2) == 2)?true:false;
		isBetaTester = ((admin_level & 1) == 1)?true:false;

        // last_active becomes the last_login that the next SignIn sends.
        PlayerPrefs.SetString("last_login", userdata["last_active"]);

        int no_ads = userdata["no_ads"].AsInt;
        // Applies no-ads only when the server reports it and playerData doesn't already have it.
        if( !DigIt.GameManager.instance.playerData.no_ads && no_ads == 1)
        {
            DigIt.GameManager.instance.playerData.DidPurchaseNoAds();
        }

        int time_diff = userdata["time_diff"].AsInt;
        if (time_diff > 0)
        {

            int solutions = userdata["sol"].AsInt;
        }

        int redeem_solutions = userdata["redeem_solutions"].AsInt;
        // Grants redeemed solutions only when the count is positive.
        if (redeem_solutions > 0)
        {
            DigIt.GameManager.instance.playerData.AddSolutions(redeem_solutions);

        }

        // Overwrites local stats with the server's values for each listed level, creating rows as
        // needed; the uploaded flag is left as it was.
        if (userdata["levelstats"] != null)
        {
            // restore levelstats..
            for (int i = 0; i < userdata["levelstats"].Count; i++)
            {
                JSONNode n = userdata["levelstats"][i];

                // Each field converts to int through SimpleJSON's implicit node conversion.
                int level_id = n["level_id"];
                int unlocked = n["unlocked"];
                int solved = n["solved"];
                int solution_unlocked = n["solution_unlocked"];
                int time_spent = n["time_spent"];
                int restarts = n["restarts"];
                int solved_times = n["solved_times"];
                int p1 = n["p1"];
                int p2 = n["p2"];
                int stars = n["stars"];
                 LevelStats lstats = GetOrCreateLevelStats(level_id);

                string q = "UPDATE LevelStats SET unlocked=" + unlocked + ", solved=" + solved + ", solution_unlocked=" + solution_unlocked + ", time_spent=" + time_spent + ", restarts=" + restarts + ", solved_times=" + solved_times + ", p1=" + p1 + ", p2=" + p2 + ", stars=" + stars + " WHERE level_id=" + level_id;
                ExecuteNonQuery(q);

            }
        }

        int score = GetNumberOfSolvedLevels();
        DigIt.GameManager.instance.playerData.SetScore(score);

    }

    bool gamecenter_authenticated = false;
    void ProcessAuthentication(bool success)
    {
    }

    /// <summary>
    /// Applies the reply's userinfo through DidLogin, the same path sign-in uses, when error is 0.
    /// </summary>
    void LoginWithGameCenterSucceeded(JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;
        if (error == 0)
        {
            DidLogin(json["userinfo"]);
        }
    }

    /// <summary>
    /// Holds the last alert received at sign-in; AlertOkTapped reads it.
    /// </summary>
    JSONNode currentAlert;
    /// <summary>
    /// Passes the title, body and button texts to AlertView, with AlertOkTapped as the OK action.
    /// </summary>
    void ShowAlert(JSONNode alert)
    {
        AlertView.instance.Setup(alert["title"], alert["body"], alert["ok_button_text"], alert["cancel_text"], AlertOkTapped);

    }
    /// <summary>
    /// Opens ok_url when present and quits if the alert is marked required. A required alert
    /// without ok_url therefore does not quit.
    /// </summary>
    public void AlertOkTapped()
    {
        if (currentAlert["ok_url"] != null)
        {
            Application.OpenURL(currentAlert["ok_url"]);
            if (currentAlert["required"].AsInt == 1)
            {
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// Sets solution_unlocked locally only. Unlike UnlockLevel, it neither uploads nor flags the
    /// row, so the change reaches the server with the next upload of these stats.
    /// </summary>
    public void UnlockSolution(int level_id)
    {
        LevelStats lstats = GetOrCreateLevelStats(level_id);
        if (lstats != null && lstats.solution_unlocked == 0)
        {
            lstats.solution_unlocked = 1;
        }
        string q = "UPDATE LevelStats SET solution_unlocked=1 WHERE level_id="+level_id;
        ExecuteNonQuery(q);
    }

    /// <summary>
    /// Posts amount and solutions to the server without a callback; nothing local changes.
    /// </summary>
    public void consumeSolution(int amount, int solutions )
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("user_id", user_id);
        form.AddField("amount", amount);
        form.AddField("solutions", solutions);

        RSPostServer.Post(GameGlobals.server_url + "consume_solutions.php", form);
    }

    /// <summary>
    /// Sends the push token with the user id and device type; no reply is handled.
    /// </summary>
    public void UpdateDeviceToken(string deviceToken)
    {
        WWWFormWithChecksum form = new WWWFormWithChecksum();
        form.AddField("user_id", user_id);
        form.AddField("device_type", device_type);
        form.AddField("device_token", deviceToken);
        RSPostServer.Post(GameGlobals.server_url + "set_device_token.php", form);
    }

}
