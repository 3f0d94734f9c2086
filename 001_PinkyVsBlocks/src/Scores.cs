/*
 * Keeps the high-score tables, persists them as XML through the game's save device, and shows the
 * single-player tables one page at a time. Every save passes through SortAndCull, which orders
 * each list best first and keeps only the top five; saving and loading do nothing until a storage
 * device is available. Selecting a device marks the tables available and loads them, and a load
 * that throws resets them to defaults and saves those. The entity also reads the controller to
 * flip between the easy, normal and hard pages or return to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using ZalriRel;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace PinkyVsBlocks {
    public class SingleData {
        public string Gametag;
        /// <summary>
        /// AddSingle matches rows by this value; default rows built by Reset leave it null.
        /// </summary>
        public string Hash;
        public int MaxLevel;
    }
    /// <summary>
    /// Serialized root; each list is written as repeated elements with the given names.
    /// </summary>
    [XmlRoot("HighScores")]
    public class HighScores {
        [XmlElement("singleeasy")]
        public List<SingleData> SingleEasy;
        [XmlElement("singlenormal")]
        public List<SingleData> SingleNormal;
        [XmlElement("singlehard")]
        public List<SingleData> SingleHard;
        [XmlElement("multi")]
        public List<MultiData> Multi;
        [XmlElement("multita")]
        public List<MultiTAData> MultiTA;
        public HighScores() {
            this.SingleEasy = new List<SingleData>();
            this.SingleNormal = new List<SingleData>();
            this.SingleHard = new List<SingleData>();
            this.Multi = new List<MultiData>();
            this.MultiTA = new List<MultiTAData>();
        }
    }
    public class Scores : Drawable2DEntity {
        HighScores _scores;
        Texture2D _fondo;
        TextureFont _font;
        PinkyvsBlocks _game;
        public int Page;
        XmlSaveData<HighScores> _savedata;
        public bool Available;
        Drawable2DEntity _navcontrols;
        /// <summary>
        /// _savedata.Data points at _scores, so saving writes whatever the lists hold. Available
        /// starts from the device state and turns true when a device is selected later.
        /// </summary>
        public Scores(PinkyvsBlocks engine)
            : base(engine, null) {
            this._game = engine;
            this._scores = new HighScores();
            this._savedata = new XmlSaveData<HighScores>("scoress.xml");
            this._savedata.Data = this._scores;
            this.Page = 1;
            if (_game.GlobalSaveDevice.HasValidStorageDevice)
                this.Available = true;
            _game.GlobalSaveDevice.DeviceSelected += new EventHandler(OnDeviceSelected);
        }
        /// <summary>
        /// Fills every list with five default rows and saves. Each list holds the same object five
        /// times, so changing one row in place changes all five.
        /// </summary>
        public void Reset() {
            this._scores.SingleEasy.Clear();
            this._scores.SingleNormal.Clear();
            this._scores.SingleHard.Clear();
            this._scores.Multi.Clear();
            this._scores.MultiTA.Clear();
            SingleData sd = new SingleData();
            sd.MaxLevel = 1;
            sd.Gametag = "Pinky";
            MultiData md = new MultiData();
            md.Gametag1 = "Pinky";
            md.Gametag2 = "Pinky";
            md.MaxLevel = 1;
            MultiTAData mtad = new MultiTAData();
            mtad.Gametag1 = "Pinky";
            mtad.Gametag2 = "Pinky";
            mtad.Time = "99:99:99";
            for (int i = 0; i < 5; i++) {
                this._scores.SingleEasy.Add(sd);
                this._scores.SingleNormal.Add(sd);
                this._scores.SingleHard.Add(sd);
                this._scores.MultiTA.Add(mtad);
                this._scores.Multi.Add(md);
            }
            Save();
        }
        protected override void ContentLoader() {
            this._font = new TextureFont(Engine, @"Ents/abcd.xml");
            this._fondo = this.Content.Load<Texture2D>(@"Content/screens/fondomenu");
            this._font.LoadContent();
            this._navcontrols = new Drawable2DEntity(Engine, @"Ents/menus/navigation.xml");
            this._navcontrols.LoadContent();
            this._navcontrols.DrawMode = EntDrawMode.PostAll;
            base.ContentLoader();
        }
        /// <summary>
        /// Without a valid device only an error message is drawn. Otherwise Page 1, 2 or 3 picks
        /// the easy, normal or hard list, and navigation images are picked by sprite name plus the
        /// locale tail.
        /// </summary>
        protected override void Drawer(Camera2D cam) {
            cam.DrawTexture(_fondo);
            if (!this._game.GlobalSaveDevice.HasValidStorageDevice) {
                _font.SetCurrentSprite("BLUE");
                _font.Write(cam, "PINKY IS SORRY", new Vector2(640, 200), 0.7f);
                _font.Write(cam, "ERROR FINDING", new Vector2(640, 350), 0.7f);
                _font.Write(cam, "STORAGE DEVICE", new Vector2(640, 500), 0.7f);
            } else {
                string lang = this.Engine.Locales.GetTail();
                int w = 0;
                string d = "";
                List<SingleData> datas = new List<SingleData>();
                switch (this.Page) {
                    case 1:
                        d = "EASYMODE";
                        datas = this._scores.SingleEasy;
                        this._navcontrols.SetCurrentSprite("NEXT" + lang);
                        this._navcontrols.DrawAt(cam, new Vector2(950, 650));
                        w = _navcontrols.Width / 2;
                        this._navcontrols.SetCurrentSprite("BACK"+lang);
                        this._navcontrols.DrawAt(cam, new Vector2(200, 650));
                        break;
                    case 2:
                        d = "NORMALMODE";
                        datas = this._scores.SingleNormal;
                        this._navcontrols.SetCurrentSprite("NEXT" + lang);
                        this._navcontrols.DrawAt(cam, new Vector2(800, 650));
                        w = this._navcontrols.Width / 2;
                        this._navcontrols.SetCurrentSprite("PREV"+lang);
                        w += this._navcontrols.Width / 2;
                        this._navcontrols.DrawAt(cam, new Vector2(800 + w, 650));
                        this._navcontrols.SetCurrentSprite("BACK"+lang);
                        this._navcontrols.DrawAt(cam, new Vector2(200, 650));
                        break;
                    case 3:
                        d = "HARDMODE";
                        datas = this._scores.SingleHard;
                        // NEXT is selected only to measure its width and is not drawn, so PREV
                        // lands at the same x as on page 2.
                        this._navcontrols.SetCurrentSprite("NEXT" + lang);
                        w = this._navcontrols.Width / 2;
                        this._navcontrols.SetCurrentSprite("PREV"+lang);
                        w += this._navcontrols.Width / 2;
                        this._navcontrols.DrawAt(cam, new Vector2(800 + w, 650));
                        this._navcontrols.SetCurrentSprite("BACK"+lang);
                        this._navcontrols.DrawAt(cam, new Vector2(200, 650));
                        break;
                }
                _font.SetCurrentSprite("BLUE");
                _font.Write(cam, this.Engine.Locales.GetString("SCORES"), new Vector2(640, 100), 0.7f);
                _font.Write(cam, this.Engine.Locales.GetString(d), new Vector2(640, 185), 0.4f);
                // Rows start at y 275 and step 70: five rows sit at 275, 345, 415, 485 and 555.
                int h = 275;
                foreach (SingleData data in datas) {
                    _font.SetCurrentSprite("YELLOW");
                    // Names measuring 700 or more at scale 0.5 go to the Write overload taking 700
                    // in place of the scale.
                    if(_font.Length(data.Gametag,0.5f)<700)
                        _font.Write(cam, data.Gametag, new Vector2(200, h), TextAlign.Right, 0.5f);
                    else
                        _font.Write(cam, data.Gametag, new Vector2(200, h), TextAlign.Right, 700);
                    _font.SetCurrentSprite("RED");
                    // The LEVEL label's x depends on language: 740 for English, 750 for Italian,
                    // 800 otherwise.
                    w = 800;
                    if (this.Engine.Locales.Default == Languages.English)
                        w = 740;
                    else if (this.Engine.Locales.Default == Languages.Italian)
                        w = 750;
                    _font.Write(cam, this.Engine.Locales.GetString("LEVEL"), new Vector2(w, h), TextAlign.Right, 0.5f);
                    _font.SetCurrentSprite("YELLOW");
                    _font.Write(cam, "" + data.MaxLevel, new Vector2(1050, h), TextAlign.Right, 0.5f);
                    h += 70;
                }
            }
        }
        /// <summary>
        /// Tutorial results are dropped without saving. A known hash keeps its row and only raises
        /// MaxLevel; a new hash is appended, then sorted and culled. Example: levels 9, 7, 5, 3, 1
        /// plus a new 4 become 9, 7, 5, 4, 3, while a new level below all five is appended and
        /// removed at once.
        /// </summary>
        public void AddSingle(string gamertag, int level, DifficultyLevel diff, string hash) {
            SingleData sd = null;
            List<SingleData> ls = null;
            switch (diff) {
                case DifficultyLevel.Tutorial:
                    return;
                case DifficultyLevel.Easy:
                    ls = _scores.SingleEasy;
                    break;
                case DifficultyLevel.Normal:
                    ls = _scores.SingleNormal;
                    break;
                case DifficultyLevel.Hard:
                    ls = _scores.SingleHard;
                    break;
            }
            bool found = false;
            foreach (SingleData ssd in ls) {
                if (ssd.Hash == hash) {
                    sd = ssd;
                    found = true;
                    break;
                }
            }
            if (!found) {
                sd = new SingleData();
                sd.Gametag = gamertag;
                sd.Hash = hash;
                sd.MaxLevel = level;
                switch (diff) {
                    case DifficultyLevel.Tutorial:
                        return;
                    case DifficultyLevel.Easy:
                        _scores.SingleEasy.Add(sd);
                        break;
                    case DifficultyLevel.Normal:
                        _scores.SingleNormal.Add(sd);
                        break;
                    case DifficultyLevel.Hard:
                        _scores.SingleHard.Add(sd);
                        break;
                }
                this.SortAndCull();
            } else if (level > sd.MaxLevel)
                sd.MaxLevel = level;
            // Saves in every non-tutorial case, even when nothing changed.
            this.Save();
        }
        /// <summary>
        /// Replaces _scores with the loaded object; any exception falls back to Reset, which also
        /// saves the defaults.
        /// </summary>
        public void Load() {
            if (!this.Available)
                return;
            try {
                this._game.GlobalSaveDevice.Load(new ISaveData[] { this._savedata });
                this._scores = this._savedata.Data;
            } catch (Exception) {
                this.Reset();
            }
        }
        /// <summary>
        /// Write failures are swallowed, so callers get no signal.
        /// </summary>
        public void Save() {
            if (!this.Available)
                return;
            this.SortAndCull();
            try {
                this._game.GlobalSaveDevice.Save(new ISaveData[] { this._savedata });
            } catch (Exception) {
            }
        }
        public void SortAndCull() {
            //at this point we have all possible highscores on their lists: let them be sorted from top to bottom
            this._scores.SingleEasy.Sort(SingleComparer);
            this._scores.SingleNormal.Sort(SingleComparer);
            this._scores.SingleHard.Sort(SingleComparer);
            this._scores.Multi.Sort(MultiComparer);
            this._scores.MultiTA.Sort(MultiTAComparer);
            //now remove all entries below the 5th since only the top five count
            if (this._scores.SingleEasy.Count > 5)
                this._scores.SingleEasy.RemoveRange(5, this._scores.SingleEasy.Count - 5);
            if (this._scores.SingleNormal.Count > 5)
                this._scores.SingleNormal.RemoveRange(5, this._scores.SingleNormal.Count - 5);
            if (this._scores.SingleHard.Count > 5)
                this._scores.SingleHard.RemoveRange(5, this._scores.SingleHard.Count - 5);
            if (this._scores.Multi.Count > 5)
                this._scores.Multi.RemoveRange(5, this._scores.Multi.Count - 5);
            if (this._scores.MultiTA.Count > 5)
                this._scores.MultiTA.RemoveRange(5, this._scores.MultiTA.Count - 5);
        }
        /// <summary>
        /// Higher MaxLevel first; equal levels compare as 0, and List.Sort is not stable, so tied
        /// rows may swap.
        /// </summary>
        static int SingleComparer(SingleData sd1, SingleData sd2) {
            if (sd1.MaxLevel > sd2.MaxLevel)
                return -1;
            if (sd2.MaxLevel > sd1.MaxLevel)
                return 1;
            return 0;
        }
        static int MultiComparer(MultiData sd1, MultiData sd2) {
            if (sd1.MaxLevel > sd2.MaxLevel)
                return -1;
            if (sd2.MaxLevel > sd1.MaxLevel)
                return 1;
            return 0;
        }
        /// <summary>
        /// Shortest time first. Each Time needs at least three colon-separated integers, or
        /// indexing or Convert.ToInt32 throws and the sort fails. Fields may exceed their usual
        /// range: the default 99:99:99 sums to 4 days, 4 h, 40 min and 39 s.
        /// </summary>
        static int MultiTAComparer(MultiTAData sd1, MultiTAData sd2) {
            DateTime dt1 = new DateTime();
            DateTime dt2 = new DateTime();
            string[] parts = sd1.Time.Split(':');
            dt1 = dt1.AddHours(Convert.ToInt32(parts[0]));
            dt1 = dt1.AddMinutes(Convert.ToInt32(parts[1]));
            dt1 = dt1.AddSeconds(Convert.ToInt32(parts[2]));
            parts = sd2.Time.Split(':');
            dt2 = dt2.AddHours(Convert.ToInt32(parts[0]));
            dt2 = dt2.AddMinutes(Convert.ToInt32(parts[1]));
            dt2 = dt2.AddSeconds(Convert.ToInt32(parts[2]));
            if (dt1 < dt2)
                return -1;
            if (dt2 < dt1)
                return 1;
            return 0;
        }
        /// <summary>
        /// Device selection event: marks the tables usable and loads them at once.
        /// </summary>
        public void OnDeviceSelected(object sender, EventArgs args) {
            this.Available = true;
            this.Load();
        }
        /// <summary>
        /// Runs only while the game is active; buttons count on the press edge against PrevState.
        /// </summary>
        protected override void Updater(GameTime gameTime) {
            if (!this.Engine.IsActive)
                return;
            GameController gc = this.Engine.Controls.AnyController;
            gc.StickLeftToPad();
            // Back always leaves; B leaves only on page 1. The page checks below still run in the
            // same update after leaving.
            if (gc.Back || (gc.B && !gc.PrevState.B && this.Page == 1)) {
                this._game.UnregisterDrawable2DEntity(this);
                this._game.ShowMenu("mainmenu");
            }
            // B or Left steps back and A or Right steps forward, clamped to pages 1 through 3.
            if ((gc.B && !gc.PrevState.B) || (gc.Left && !gc.PrevState.Left)) {
                this.Page--;
                if (this.Page < 1)
                    this.Page = 1;
            }
            if ((gc.A && !gc.PrevState.A) || (gc.Right && !gc.PrevState.Right)) {
                this.Page++;
                if (this.Page > 3)
                    this.Page = 3;
            }
        }
    }
}
