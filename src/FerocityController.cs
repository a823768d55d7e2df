/*
 * Keeps Rengar's ferocity bar and trophy ranks and draws them on the HUD. Ferocity rises through
 * AddFerocity and is cleared by ResetFerocity and at each stage start. Trophy stacks live in a
 * static dictionary keyed by master; they grow when a boss group is defeated and are cleared when
 * a run starts. A hook on HUD Awake builds a stack of images, and a hook on HUD Update shows or
 * hides each ferocity segment and trophy rank by switching its material colour between white and
 * clear, and also sets Rengar's hunt leap distance and duration from the trophy count.
 */
using RoR2;
using UnityEngine;
using RoR2.UI;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Rengar
{
    internal class FerocityController : MonoBehaviour
    {
        /// <summary>
        /// Counts up by one per Savagery or Bola Strike and only resets on stage start or through
        /// ResetFerocity; the HUD lights one segment per whole step, so values above 3 look the
        /// same as 3.
        /// </summary>
        internal float ferocityBarValue { get; set; }

        public Transform HUDroot = null;

        public float EnergyValue = 0f;

        /// <summary>
        /// Grows by one per defeated boss group and is cleared only when a run starts, so ranks
        /// carry across stages. Thresholds are 1, 3, 6 and 10 for ranks 1 to 4. It is kept per
        /// master, which lasts the run, since each stage spawns a new body.
        /// </summary>
        internal float trophyStackValue
        {
            // A master with no entry reads as 0, since TryGetValue leaves value at its default;
            // the controller must share its GameObject with a CharacterBody.
            get { trophies.TryGetValue(GetComponent<CharacterBody>().master, out float value); return value; }
            // The setter creates the entry on first write.
            set { trophies[GetComponent<CharacterBody>().master] = value; }
        }

        /// <summary>
        /// Shared by every controller, with at most one entry per master.
        /// </summary>
        static readonly Dictionary<CharacterMaster, float> trophies = new Dictionary<CharacterMaster, float>();

        public float trophySpeedValue = 0f;

        public bool trophyR3;

        /// <summary>
        /// Mirrors trophyStackValue &gt;= 1 and is refreshed on every HUD update.
        /// </summary>
        public bool trophyR1;

        public Material barMat1;
        public Material barMat2;
        public Material barMat3;
        public Material hudMat1;
        public Material hudMat2;
        public Material hudMat3;
        public Material hudMat4;
        public Material hudMat5;

        public bool barFull = false;

        public bool ferocity1;

        /// <summary>
        /// The static image fields point at the objects built by the latest FerocityBar run and are
        /// shared by all controllers.
        /// </summary>
        static public GameObject bar;

        static public GameObject hud1;

        static public GameObject hud2;

        static public GameObject hud3;

        static public GameObject hud4;

        static public GameObject ferocitybar1;

        static public GameObject ferocitybar2;

        static public GameObject ferocitybar3;

        public string barSprite = "hudRank0";

        /// <summary>
        /// Mirrors trophyStackValue &gt;= 10 and is refreshed on every HUD update.
        /// </summary>
        public bool huntTrophyR4;

        public GameObject Bar;

        public Image BarImage;

        public GameObject BarBG;

        public GameObject Canvas;

        public RoR2.UI.HUD hud;

        /// <summary>
        /// Set by both HUD hooks to the HUD they were called for; FerocityBar parents its images
        /// under this HUD's mainContainer.
        /// </summary>
        public HUD HUD;


        /// <summary>
        /// These static game events and HUD hooks are subscribed here and removed in OnDestroy, so
        /// only the controllers of live bodies handle them.
        /// </summary>
        private void Awake()
        {
            Stage.onStageStartGlobal += OnStageChange;
            Run.onRunStartGlobal += OnRunStart;
            BossGroup.onBossGroupDefeatedServer += BossGroup_onBossGroupDefeatedServer;


            // Loaded before the HUD hooks are added below, because FerocityBarUpdate recolours
            // these materials on every HUD update.
            barMat1 = Rengar.MainAssetBundle.LoadAsset<Material>("barMat1");
            barMat2 = Rengar.MainAssetBundle.LoadAsset<Material>("barMat2");
            barMat3 = Rengar.MainAssetBundle.LoadAsset<Material>("barMat3");
            hudMat1 = Rengar.MainAssetBundle.LoadAsset<Material>("hud1");
            hudMat2 = Rengar.MainAssetBundle.LoadAsset<Material>("hud2");
            hudMat3 = Rengar.MainAssetBundle.LoadAsset<Material>("hud3");
            hudMat4 = Rengar.MainAssetBundle.LoadAsset<Material>("hud4");

            // The hooks are instance methods, so each live controller adds its own pair and each
            // runs on every HUD Awake and Update.
            On.RoR2.UI.HUD.Awake += FerocityBar;
            On.RoR2.UI.HUD.Update += FerocityBarUpdate;
        }

        private void OnDestroy()
        {
            // Each removal names the same method as its subscription in Awake; leaving one out
            // would keep a destroyed controller's handler attached.
            Stage.onStageStartGlobal -= OnStageChange;
            Run.onRunStartGlobal -= OnRunStart;
            BossGroup.onBossGroupDefeatedServer -= BossGroup_onBossGroupDefeatedServer;
            On.RoR2.UI.HUD.Awake -= FerocityBar;
            On.RoR2.UI.HUD.Update -= FerocityBarUpdate;
        }

        public void ResetFerocity()
        {
            ferocityBarValue = 0f;
        }

        public void AddFerocity()
        {
            // There is no cap, so a fourth cast without a reset gives 4.
            ferocityBarValue = ferocityBarValue + 1;
        }


        /// <summary>
        /// Clears trophy ranks for the new run.
        /// </summary>
        private void OnRunStart(Run run)
        {
            trophyStackValue = 0;
        }

        private void OnStageChange(Stage stage)
        {
            // Runs on every stage start, so each stage begins with an empty bar.
            ferocityBarValue = 0;
        }

        /// <summary>
        /// Adds one trophy stack per master whose body prefab is Rengar, so two Rengar masters at
        /// one boss kill add two stacks to this controller's master. Rank messages fire only on exact
        /// equality, so a jump past a threshold skips its message.
        /// </summary>
        private void BossGroup_onBossGroupDefeatedServer(BossGroup obj)
        {
            // Example: stacks at 2 with one Rengar master, and a defeated group makes 3, which
            // prints the rank 2 message; at 5 with two Rengar masters the count goes 6 then 7, so
            // rank 3's message prints on the first step.
            for (int i = 0; i < CharacterMaster.readOnlyInstancesList.Count; i++)
            {
                // Masters are matched by their body prefab's baseNameToken, not by the body this
                // controller sits on.
                if (CharacterMaster.readOnlyInstancesList[i].bodyPrefab.GetComponent<CharacterBody>().baseNameToken == "RENGAR_NAME")
                {
                    trophyStackValue = trophyStackValue + 1f;
                    if (trophyStackValue == 1)
                    {
                        Chat.AddMessage("Rengar reached Trophy Rank 1!");
                    }
                    if (trophyStackValue == 3)
                    {
                        Chat.AddMessage("Rengar reached Trophy Rank 2!");
                    }
                    if (trophyStackValue == 6)
                    {
                        Chat.AddMessage("Rengar reached Trophy Rank 3!");
                    }
                    if (trophyStackValue == 10)
                    {
                        Chat.AddMessage("Rengar reached Trophy Rank 4!");
                    }
                }
            }
        }

        public void FerocityBar(On.RoR2.UI.HUD.orig_Awake orig, RoR2.UI.HUD self)
        {
            // The original Awake runs first so the HUD and its mainContainer exist before images
            // are added.
            orig.Invoke(self);
            HUD = self;

            // A full set of images is built for each Rengar master in the list and by each live
            // controller, since each adds this hook; with two Rengar masters two sets are built
            // and the static fields keep the second.
            for (int i = 0; i < CharacterMaster.readOnlyInstancesList.Count; i++)
            {
                if (CharacterMaster.readOnlyInstancesList[i].bodyPrefab.GetComponent<CharacterBody>().baseNameToken == "RENGAR_NAME")
                {
                    // bar gets no material here, so FerocityBarUpdate never hides it and it stays
                    // as the base under the later images.
                    bar = new GameObject("RengarFerocityBarImage", typeof(RectTransform));
                    RectTransform barRect = bar.transform as RectTransform;

                    barRect.localPosition = Vector2.zero;
                    // Width and height both take barSize.Value, giving a square box;
                    // preserveAspect keeps the sprite's shape inside it.
                    barRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    barRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    bar.transform.SetParent(HUD.mainContainer.transform);

                    bar.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("hudRank0");
                    bar.GetComponent<Image>().preserveAspect = true;
                    // SetParent keeps the world position by default, so localPosition is set to
                    // barPosition only after parenting.
                    bar.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    // The four trophy images share the bar's size and position and, as later
                    // siblings, draw over it; each has its own material so FerocityBarUpdate can
                    // show or hide it.
                    hud1 = new GameObject("RengarTrophyBarImage1", typeof(RectTransform));
                    RectTransform hud1Rect = hud1.transform as RectTransform;

                    hud1Rect.localPosition = Vector2.zero;
                    hud1Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    hud1Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    hud1.transform.SetParent(HUD.mainContainer.transform);

                    hud1.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("hudRank1");
                    hud1.GetComponent<Image>().preserveAspect = true;
                    hud1.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    hud1.GetComponent<Image>().material = hudMat1;


                    hud2 = new GameObject("RengarTrophyBarImage2", typeof(RectTransform));
                    RectTransform hud2Rect = hud2.transform as RectTransform;

                    hud2Rect.localPosition = Vector2.zero;
                    hud2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    hud2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    hud2.transform.SetParent(HUD.mainContainer.transform);

                    hud2.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("hudRank2");
                    hud2.GetComponent<Image>().preserveAspect = true;
                    hud2.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    hud2.GetComponent<Image>().material = hudMat2;


                    hud3 = new GameObject("RengarTrophyBarImage3", typeof(RectTransform));
                    RectTransform hud3Rect = hud3.transform as RectTransform;

                    hud3Rect.localPosition = Vector2.zero;
                    hud3Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    hud3Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    hud3.transform.SetParent(HUD.mainContainer.transform);

                    hud3.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("hudRank3");
                    hud3.GetComponent<Image>().preserveAspect = true;
                    hud3.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    hud3.GetComponent<Image>().material = hudMat3;

                    hud4 = new GameObject("RengarTrophyBarImage4", typeof(RectTransform));
                    RectTransform hud4Rect = hud4.transform as RectTransform;

                    hud4Rect.localPosition = Vector2.zero;
                    hud4Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    hud4Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    hud4.transform.SetParent(HUD.mainContainer.transform);

                    hud4.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("hudRank4");
                    hud4.GetComponent<Image>().preserveAspect = true;
                    hud4.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    hud4.GetComponent<Image>().material = hudMat4;




                    // The three ferocity segments are created last, so they draw above the trophy
                    // images.
                    ferocitybar1 = new GameObject("FerocityBar1", typeof(RectTransform));
                    RectTransform ferocity1Rect = ferocitybar1.transform as RectTransform;

                    ferocity1Rect.localPosition = Vector2.zero;
                    ferocity1Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    ferocity1Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    ferocitybar1.transform.SetParent(HUD.mainContainer.transform);

                    ferocitybar1.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("ferocity1");
                    ferocitybar1.GetComponent<Image>().preserveAspect = true;
                    ferocitybar1.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    // The segment materials here come from new LoadAsset calls, not from the
                    // barMat fields.
                    ferocitybar1.GetComponent<Image>().material = Rengar.MainAssetBundle.LoadAsset<Material>("barMat1");



                    // Lights the first segment at once if the bar already holds ferocity;
                    // FerocityBarUpdate then sets all three segments on each update.
                    if (ferocityBarValue >= 1)
                    {
                        barMat1.SetColor("_Color", Color.white);
                    }


                    ferocitybar2 = new GameObject("FerocityBar2", typeof(RectTransform));
                    RectTransform ferocity2Rect = ferocitybar2.transform as RectTransform;
                    ferocity2Rect.localPosition = Vector2.zero;
                    ferocity2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    ferocity2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    ferocitybar2.transform.SetParent(HUD.mainContainer.transform);

                    ferocitybar2.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("ferocity2");
                    ferocitybar2.GetComponent<Image>().preserveAspect = true;
                    ferocitybar2.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    ferocitybar2.GetComponent<Image>().material = Rengar.MainAssetBundle.LoadAsset<Material>("barMat2");




                    ferocitybar3 = new GameObject("FerocityBar3", typeof(RectTransform));
                    RectTransform ferocity3Rect = ferocitybar3.transform as RectTransform;

                    ferocity3Rect.localPosition = Vector2.zero;
                    ferocity3Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.barSize.Value);

                    ferocity3Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.barSize.Value);

                    ferocitybar3.transform.SetParent(HUD.mainContainer.transform);

                    ferocitybar3.AddComponent<Image>().sprite = Rengar.MainAssetBundle.LoadAsset<Sprite>("ferocity3");
                    ferocitybar3.GetComponent<Image>().preserveAspect = true;
                    ferocitybar3.GetComponent<Image>().rectTransform.localPosition = Rengar.barPosition.Value;

                    ferocitybar3.GetComponent<Image>().material = Rengar.MainAssetBundle.LoadAsset<Material>("barMat3");
                }
            }
        }

        private void FerocityBarUpdate(On.RoR2.UI.HUD.orig_Update orig, RoR2.UI.HUD self)
        {
            // Runs after the original Update on every HUD frame, so the colours follow the values
            // within a frame of any change.
            orig.Invoke(self);

            HUD = self;

            // Each segment is white once the bar reaches its index and clear below it; with
            // ferocityBarValue 2, segments 1 and 2 show and 3 is hidden.
            if (ferocityBarValue >= 1)
            {
                barMat1.SetColor("_Color", Color.white);
            }
            else
            {
                barMat1.SetColor("_Color", Color.clear);
            }
            if (ferocityBarValue >= 2)
            {
                barMat2.SetColor("_Color", Color.white);
            }
            else
            {
                barMat2.SetColor("_Color", Color.clear);
            }
            if (ferocityBarValue >= 3)
            {
                barMat3.SetColor("_Color", Color.white);
            }
            else
            {
                barMat3.SetColor("_Color", Color.clear);
            }

            // Trophy thresholds 1, 3, 6 and 10 light ranks 1 to 4 cumulatively; at 4 stacks ranks
            // 1 and 2 show, trophyR1 is true, leap distance is 7, duration is 5 and huntTrophyR4
            // is false.
            if (trophyStackValue >= 1)
            {
                hudMat1.SetColor("_Color", Color.white);
                trophyR1 = true;
            }
            else
            {
                hudMat1.SetColor("_Color", Color.clear);
                trophyR1 = false;
            }
            if (trophyStackValue >= 3)
            {
                hudMat2.SetColor("_Color", Color.white);
                // huntLeapDistance and huntDuration are static on Rengar, so each controller's
                // hook overwrites them and the last one to run in a frame decides.
                Rengar.huntLeapDistance = 7f;
            }
            else
            {
                hudMat2.SetColor("_Color", Color.clear);
                Rengar.huntLeapDistance = 4f;
            }
            if (trophyStackValue >= 6)
            {
                hudMat3.SetColor("_Color", Color.white);
                Rengar.huntDuration = 10f;
            }
            else
            {
                hudMat3.SetColor("_Color", Color.clear);
                Rengar.huntDuration = 5f;
            }
            if (trophyStackValue >= 10)
            {
                hudMat4.SetColor("_Color", Color.white);
                huntTrophyR4 = true;
            }
            else
            {
                hudMat4.SetColor("_Color", Color.clear);
                huntTrophyR4 = false;
            }
        }
    }
}
