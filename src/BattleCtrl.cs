/*
 * Runs one battle scene. Awake picks the tank and shell ids, sets global gravity, finds the scene
 * transforms under "changjing", spawns the tank, and preloads sounds and effects one at a time.
 * LoadChapter picks a chapter, sets the ammo supply and chapter position, and builds the chapter
 * prefab asynchronously. Shoot spends one ammo per shot, and doChapterSucc or doChapterFail ends
 * the chapter. The explosion helpers gather chained bombs and goals through overlap spheres. The
 * static perffectCount outlives the scene and, together with isPerffect, can cut the ammo of a
 * later chapter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace HitBall
{
    public class BattleCtrl : MonoBehaviour
    {
        /// <summary>
        /// Magnitude of the downward gravity. It is written to Physics.gravity in Awake and again
        /// at every Shoot call, so any other change to global gravity is undone before the next
        /// shot.
        /// </summary>
        public float gravity = 2f;

        /// <summary>
        /// Indexed by distIndex, which is a chapter's instance_positon minus 1, so that value must
        /// be 1 to 3. The z of the chosen entry also feeds shootDistance.
        /// </summary>
        public Vector3[] chapterPositions = { new Vector3(0, -0.3f, 3), new Vector3(0, -0.3f, 5), new Vector3(0, -0.3f, 8) };
        /// <summary>
        /// Scale of the bounds transform, chosen by the same distIndex as chapterPositions.
        /// </summary>
        public Vector3[] boundScales = { new Vector3(0.2f, 0.2f, 0.2f), new Vector3(0.2f, 0.2f, 0.25f), new Vector3(0.2f, 0.2f, 0.3f) };
        public float shootVelocity = 25;
        public float shootVelocitySkill = 3;
        public float ammoScaleSkill = 5;

        /// <summary>
        /// LoadChapter resets any sub level outside 1 to this value back to 1.
        /// </summary>
        public const int SUB_LEVEL_COUNT = 5;
        /// <summary>
        /// Ammo added by each FuHuo call.
        /// </summary>
        public const int AMMO_COUNT_FUHUO = 5;
        public float checkFailWait= 4;
        /// <summary>
        /// Seconds between the victory event and onChapterSucc.
        /// </summary>
        public float checkSuccWait = 1;
        /// <summary>
        /// Read by every BattleDisappear in its Awake, so it sets the default fade time of every
        /// effect that has no explicit duration.
        /// </summary>
        public float durationDisappear = 2;
        /// <summary>
        /// Read by BattleSkillHole.GoHole as both the fade duration and the pull-in rate.
        /// </summary>
        public float durationInHole = 2;
        public float turnSpeedInHole = 360;
        /// <summary>
        /// Force and radius of a bomb. They are used for the bomb that starts an explosion and for
        /// every bomb chained from it.
        /// </summary>
        public float bombExplosionForce = 1400;
        public float bombExplosionRaduis = 0.5f;
        public float ammo2ExplosionForce = 500;
        public float ammo2ExplosionRaduis = 0.25f;
        /// <summary>
        /// ammo5Raduis and ammo5ClearTime scale the staggered delays in doClearGoals.
        /// </summary>
        public float ammo3Raduis = 0.2f;
        public float ammo4TurnSpeed = 540;
        public float ammo5Raduis = 0.5f;
        public float ammo5ClearTime = 0.5f;
        public float ammo5ClearDuration = 0.5f;

        // ======CHAPTER=============================================================
        private int distIndex;
        /// <summary>
        /// Gate for Shoot. LoadChapter and FuHuo set it true. Shoot clears it until the ammo prefab
        /// arrives, and the chapter end clears it as well.
        /// </summary>
        private bool canShoot;
        /// <summary>
        /// Depth from the camera to the chapter row along z, used as the z of ScreenToWorldPoint
        /// when aiming. For example, with the camera at z = -2 and distIndex 1, this gives 5 - (-2)
        /// = 7.
        /// </summary>
        public float shootDistance {
            get { return chapterPositions[distIndex].z - Camera.main.transform.position.z; }
        }
        /// <summary>
        /// Set in LoadChapter to PlayerData.me.finishChapter + 1.
        /// </summary>
        public int levelId { private set; get; }
        public int subLevelId { private set; get; }
        /// <summary>
        /// ammoTotal is the chapter's supply after the perfect adjustment. ammoCount starts equal
        /// to it, drops by one per fired shot and rises by AMMO_COUNT_FUHUO on each FuHuo.
        /// </summary>
        public int ammoTotal { private set; get; }
        public int ammoCount { private set; get; }
        /// <summary>
        /// Set by UseSkill and consumed by the next shot that actually fires.
        /// </summary>
        public bool isUseSkill { private set; get; }


        // 非spend完美成功
        private bool _isPerffect = true;
        public bool isPerffect
        {
            // Setting false zeroes the static streak. Setting true leaves the streak as it is, so
            // Awake does not reset progress carried over from earlier battles.
            private set
            {
                _isPerffect = value;
                if(!_isPerffect)
                {
                    perffectCount = 0; //任何非通关造成的弹药减少，都重新开始
                }
            }
            get
            {
                return _isPerffect;
            }
        }

        /// <summary>
        /// Static, so it survives scene reloads. It counts consecutive perfect results, from 0 up
        /// to a cap of 2.
        /// </summary>
        private static int perffectCount = 0;

        public void checkPerffectWhileExit()
        {
            // A streak that has reached 2 is dropped on exit. A streak of 0 or 1 is kept.
            if (perffectCount >= 2)
            {
                perffectCount = 0;
            }
            Debug.Log("@@@@@@@@@ checkPerffectWhileExit @@ set perffectCount = " + perffectCount);
        }
        public void checkPerffectWhileResult()
        {
            // Trace: perfect results move the count 0 → 1 → 2. The next result, even a perfect
            // one, fails the < 2 test and resets the count to 0. So at most one chapter in a row
            // is loaded with a count of 2.
            if(isPerffect && DataConfig.needCheckPerffect && perffectCount < 2)
            {
                perffectCount++;
            }
            else
            {
                perffectCount = 0;
            }
            Debug.Log("@@@@@@@@@ checkPerffectWhileSucc @@ set perffectCount = " + perffectCount);
        }
        private int getAmmoCountForPerffect()
        {
            int cnt = 0;
            // Only a streak of 2 yields a cut. LoadChapter adds this negative value to fire_count.
            if(isPerffect && DataConfig.needCheckPerffect && perffectCount >= 2)
            {
                cnt = -DataConfig.AMMO_COUNT_FOR_PERFFECT;
            }
            Debug.Log("@@@@@@@@@ getAmmoCountForPerffect @@  cnt = " + cnt);
            return cnt;
        }

        // ======ENV=============================================================
        public static BattleCtrl inst;
        private Transform env;
        private Transform transTankPlayer;
        private Transform transTank;
        private Transform transJiazi;
        private Transform transPaodan;
        private Transform transBounds;

        /// <summary>
        /// usingTankId and usingAmmoId are resolved once in Awake, and LoadTank and Shoot read
        /// them.
        /// </summary>
        private int usingTankId;
        private int usingAmmoId;
        /// <summary>
        /// The ad-granted tank and shell ids are read and then cleared, so they last for one battle
        /// only. Taking the max means an ad tank wins only when it is larger than the owned id; an
        /// ad shell wins over the owned one, as the shell picker shows it.
        /// </summary>
        private void Awake()
        {
            inst = this;

            PlayerLvCheng.inst.ClearUsingId_AD();
            usingTankId = Mathf.Max(PlayerData.me.usingTankId_AD, PlayerData.me.usingTankId);
            PlayerData.me.ClearUsingTankId_AD();

            usingAmmoId = PlayerPaoDan.inst.usingPaoDanId_AD > 0 ? PlayerPaoDan.inst.usingPaoDanId_AD : PlayerPaoDan.inst.usingPaoDanId;
            PlayerPaoDan.inst.ClearPaoDan_AD();

            // Set before anything spawns, so the first bodies already fall at this rate.
            Physics.gravity = new Vector3(0, -gravity, 0);
            isUseSkill = false;
            ammoCount = 0;
            canShoot = false;
            isPerffect = true;
            // LoadEnv must run before LoadTank, which reads transTank and transTankPlayer.
            LoadEnv();
            LoadTank();

            preloadSounds();
            preloadEffects();
        }

        public void preloadSounds()
        {
            // Names are requested in list order through the private overload.
            List<string> sounds = new List<string>();
            sounds.Add("Sound_fire_ammo1");
            sounds.Add("Sound_fire_ammo2");
            sounds.Add("Sound_fire_ammo3");
            sounds.Add("Sound_fire_ammo4");
            sounds.Add("Sound_fire_ammo5");
            sounds.Add("Sound_glassBreak");
            sounds.Add("Sound_knockStone");
            sounds.Add("Sound_knockWood");
            sounds.Add("Sound_explosion");
            sounds.Add("Sound_ammo2_explosion");
            sounds.Add("Sound_ammo5_disappearance");
            preloadSounds(sounds);
        }
        /// <summary>
        /// Loads one clip at a time. Each completion callback removes the head of the list and
        /// requests the next, so the requests run in series rather than in parallel. The chain ends
        /// when the list is empty.
        /// </summary>
        private void preloadSounds(List<string> sounds)
        {
            if(sounds.Count <= 0)
            {
                return;
            }
            GameCtrl.inst.GetAudioClip(sounds[0], p=>
            {
                sounds.RemoveAt(0);
                this.preloadSounds(sounds);
            });
        }

        private void preloadEffects()
        {
            List<string> effects = new List<string>();
            effects.Add("Effect_Ammo_2_explosion");
            effects.Add("Effect_Ammo_5_dis");
            effects.Add("Effect_Ammo_5_dis2");
            preloadEffects(effects);
        }
        /// <summary>
        /// Same serial chain as preloadSounds, for battle effect prefabs.
        /// </summary>
        private void preloadEffects(List<string> effects)
        {
            if(effects.Count <= 0)
            {
                return;
            }
            GameCtrl.inst.GetBattleEffectPrefab(effects[0], p=>
            {
                effects.RemoveAt(0);
                this.preloadEffects(effects);
            });
        }

        private void LoadEnv()
        {
            // Requires an active object named changjing with children tank (holding tankPos and
            // paodanPos), jiazi and bounds. GameObject.Find returns null otherwise, and the
            // .transform access then throws.
            env = GameObject.Find("changjing").transform;
            transTankPlayer = env.Find("tank");
            transTank = transTankPlayer.Find("tankPos");
            transPaodan = transTankPlayer.Find("paodanPos");
            transJiazi = env.Find("jiazi");
            transBounds = env.Find("bounds");
        }

        public void FuHuo()
        {
            ammoCount += AMMO_COUNT_FUHUO;
            canShoot = true;
            // Clearing this flag lets BattleChapter judge success or failure again after the extra
            // ammo.
            BattleChapter.inst.haveCheckSuccOrFail = false;
            EventManager.GetInstance.DispatchEvent(EventDefineCS.FU_HUO);
        }

        private void clearAmmos()
        {
            // Iterates backward because DestroyImmediate removes each child at once and shifts the
            // indices of the later ones.
            for (int i = transPaodan.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transPaodan.GetChild(i).gameObject);
            }
        }

        public void Shoot(Vector2 pos)
        {
            // Runs on every call, before the guards, so tagged kqq objects are removed even when
            // the shot is refused.
            clearKQQ();
            Physics.gravity = new Vector3(0, -gravity, 0);
            if (ammoCount <= 0) return;
            if (!canShoot) return;
            // Any skill ammo still alive in the scene blocks a new shot.
            var arr = FindObjectsOfType<BattleAmmo>();
            foreach (var a in arr)
            {
                if (a.isSkill) return;
            }

            BattleChapter.inst.SetGoalUseGravity();
            BattleTank.inst.Shoot();
            if (GameData.GetData<bool>(GameDataDefine.opt_shake))
            {
                GameCtrl.Shock();
            }
            // Closed before the asynchronous prefab request, so repeated taps cannot fire twice
            // before the callback runs.
            canShoot = false;
            // A skill shot always uses ammo prefab 1. The sound name is built from the id, for
            // example "Sound_fire_ammo3" for ammo 3.
            var ammoId = isUseSkill ? 1 : usingAmmoId;
            GameCtrl.PlayShortSound(isUseSkill ? "Sound_skillFire" : "Sound_fire_ammo" + ammoId);
            GameCtrl.inst.GetAmmoPrefab(ammoId, (prefab) =>
            {
                Transform cur = GameObject.Instantiate<GameObject>(prefab).transform;
                cur.name = ammoId.ToString();
                cur.SetParent(transPaodan);
                cur.localPosition = Vector3.zero;
                cur.localRotation = Quaternion.Euler(0, 0, 0);
                cur.localScale = Vector3.one;
                // The aim point comes from Input.mousePosition at shootDistance depth, and the
                // shell is turned to face it.
                Vector3 pos3d = new Vector3(Input.mousePosition.x, Input.mousePosition.y, inst.shootDistance);
                pos3d = Camera.main.ScreenToWorldPoint(pos3d);
                cur.LookAt(pos3d);
                float mass = BattleTank.inst.ammoMass;
                // The ammo 4 prefab has two children named "1" and "2". A FixedJoint binds them
                // and each gets its own BattleAmmo. Its skill flag is false, and a skill shot
                // never reaches this branch because skill shots use id 1.
                if (ammoId == 4)
                {
                    GameObject c1 = cur.Find("1").gameObject;
                    GameObject c2 = cur.Find("2").gameObject;
                    var j = c1.AddComponent<FixedJoint>();
                    j.connectedBody = c2.GetComponent<Rigidbody>();
                    c1.AddComponent<BattleAmmo>().Shoot(ammoId, mass, false);
                    c2.AddComponent<BattleAmmo>().Shoot(ammoId, mass, false);
                }
                else
                {
                    cur.gameObject.AddComponent<BattleAmmo>().Shoot(ammoId, mass, isUseSkill);
                }
                isUseSkill = false;

                // Ammo is spent only when the prefab arrives. After the last shot, canShoot stays
                // false until FuHuo or LoadChapter opens it.
                ammoCount--;
                canShoot = ammoCount > 0;
                EventManager.GetInstance.DispatchEvent(EventDefineCS.SHOOTED);
            });
        }

        public void doChapterSucc()
        {
            canShoot = false;
            // Drops any pending Invoke on this behaviour before scheduling onChapterSucc, so only
            // one delayed success call can be pending.
            CancelInvoke();

            EventManager.GetInstance.DispatchEvent(EventDefineCS.CHAPTER_VICTORY);
            Invoke("onChapterSucc", checkSuccWait);
        }

        public void doChapterFail()
        {
            canShoot = false;
            CancelInvoke();
            onChapterFail();
        }

        void onChapterSucc()
        {
            GameTJ.Chapter_Succ();
            // Energy equals the remaining ammo times DataConfig.ENERGY_EVERY_AMMO. For example, 3
            // unspent shells give 3 × ENERGY_EVERY_AMMO.
            EventManager.GetInstance.DispatchEvent(EventDefineCS.ENERGY_GET, ammoCount * DataConfig.ENERGY_EVERY_AMMO);
            EventManager.GetInstance.DispatchEvent(EventDefineCS.CHAPTER_CLEAR);
            GameTJ.Level_Succ(levelId, subLevelId);
        }

        void onChapterFail()
        {
            CancelInvoke();
            EventManager.GetInstance.DispatchEvent(EventDefineCS.CHAPTER_FAIL);
            // A failure ends the perfect state, which also zeroes perffectCount through the
            // setter.
            isPerffect = false;
            GameTJ.Level_Fail(levelId, subLevelId);
        }

        private void clearChapter()
        {
            // Backward loop for the same reason as clearAmmos: DestroyImmediate shifts indices.
            for (int i = transJiazi.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transJiazi.GetChild(i).gameObject);
            }
        }

        public void LoadChapter(int subLevel = 0)
        {
            // Cancels an onChapterSucc still pending from the previous chapter before the old
            // objects are destroyed.
            CancelInvoke();
            clearChapter();
            clearAmmos();

            levelId = PlayerData.me.finishChapter + 1;
            // For example, the default call LoadChapter() and LoadChapter(6) both end up on sub
            // level 1.
            if(subLevel < 1 || subLevel > SUB_LEVEL_COUNT)
            {
                subLevel = 1;
            }
            subLevelId = subLevel;
            GameTJ.Level_Enter(levelId, subLevel);
            int chapterPerffectAmmoCount = 0;
            int chapterId;
            // A test-selected chapter skips both perfect adjustments, so its ammo is fire_count
            // unchanged.
            if (GameTest.isEnabled && GameTest.isSelectedChapter)
            {
                chapterId = GameTest.selectedChapterId;
            }
            else
            {
                chapterId = DataConfig.GetFixedChapterId(levelId, subLevelId);
                // A fixed chapter gets extra ammo and marks the run non-perfect, which also zeroes
                // the static streak.
                if(chapterId > 0) // 在可完美区间
                {
                    chapterPerffectAmmoCount = DataConfig.FIRE_COUNT_ADDITION_FIX_CHAPTER;
                    isPerffect = false; // 非完美
                }
                else // 不属于可完美区间
                {
                    List<int> fitedChapterIds = DataConfig.GetChaptersOfLevel(subLevelId);
                    // If no chapter is listed for this sub level, the id is drawn from 1 to
                    // CHAPTER_COUNT. Random.Range with int arguments excludes its maximum, so the
                    // + 1 maps 0..CHAPTER_COUNT-1 onto that range.
                    chapterId = fitedChapterIds.Count > 0 ? fitedChapterIds[UnityEngine.Random.Range(0, fitedChapterIds.Count)] : UnityEngine.Random.Range(0, DataConfig.CHAPTER_COUNT) + 1;

                    chapterPerffectAmmoCount = getAmmoCountForPerffect();
                }
            }
            Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@ " + chapterId);
            var tabCh = DataConfig.GetChapter(chapterId);
            // ===============================================
            ammoTotal = tabCh.fire_count + chapterPerffectAmmoCount;
            // The floor applies only when ammo was cut. For example, a fire_count of 5 with a cut
            // of 3 gives 2, which is raised to 4. A fire_count of 9 with the same cut gives 6,
            // which is kept.
            if(chapterPerffectAmmoCount < 0 && ammoTotal < 4)
            {
                ammoTotal = 4;
            }
            ammoCount = ammoTotal;
            canShoot = true;
            // instance_positon must be 1 to 3, or the two array lookups below go out of range.
            distIndex = tabCh.instance_positon - 1;
            transJiazi.localPosition = chapterPositions[distIndex];
            transBounds.localScale = boundScales[distIndex];
            GameCtrl.inst.GetChapterPrefab(chapterId, (prefab) =>
            {
                Transform cur = GameObject.Instantiate<GameObject>(prefab).transform;
                cur.name = chapterId.ToString();
                cur.SetParent(transJiazi);
                cur.localPosition = Vector3.zero;
                cur.localRotation = Quaternion.Euler(0, 0, 0);
                cur.localScale = Vector3.one;
                // The chapter logic component is attached before CHAPTER_LOADED is dispatched, so
                // listeners find it in place.
                cur.gameObject.AddComponent<BattleChapter>();

                GameTJ.Chapter_Enter(chapterId);
                EventManager.GetInstance.DispatchEvent(EventDefineCS.CHAPTER_LOADED);
            });
        }

        public void UseSkill(bool isAd)
        {
            isUseSkill = true;
            // A skill obtained through an ad ends the perfect state and the streak. A skill
            // without an ad leaves both untouched.
            if(isAd)
            {
                isPerffect = false;
            }
        }

        // ==Tank===============================================================

        private void clearTanks()
        {
            for (int i = transTank.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transTank.GetChild(i).gameObject);
            }
        }

        private void LoadTank()
        {
            clearTanks();
            int tankId = usingTankId;
            // Pitch of the tank mount by id. Ids 4 to 16 get -20 and ids 22 to 25 get -15. Every
            // other id gets -25, so tankId 10 gives -20 and tankId 18 gives -25.
            float rotateX = -25;
            if (tankId >= 4 && tankId <= 16)
            {
                rotateX = -20;
            }
            else if (tankId >= 22 && tankId <= 25)
                rotateX = -15;
            transTankPlayer.localEulerAngles = new Vector3(rotateX, 0, 0);
            GameCtrl.inst.GetTankPrefab(tankId, (prefab) =>
            {
                Transform cur = GameObject.Instantiate<GameObject>(prefab).transform;
                cur.SetParent(transTank);
                // Instantiate appends "(Clone)" to the name. Restoring the prefab name matters
                // because BattleTank.Awake, which runs inside the AddComponent below, looks up
                // children named name+"_a" and name+"_b".
                cur.name = prefab.name;
                cur.localPosition = Vector3.zero;
                cur.localRotation = Quaternion.identity;
                cur.localScale = Vector3.one;
                cur.gameObject.AddComponent<BattleTank>().SetTankId(tankId);
            });
        }
        // == bombs ==============================

        List<GameObject> expBombs = new List<GameObject>();
        /// <summary>
        /// Scratch lists shared by doExplosion and getRelationBombs. They are cleared at the start
        /// of each explosion.
        /// </summary>
        List<GameObject> expGoals = new List<GameObject>();

        private void getRelationBombs(Vector3 explosionPos, float radius)
        {
            List<GameObject> temp = new List<GameObject>();
            foreach (var i in Physics.OverlapSphere(explosionPos, radius))
            {
                string _tag = i.tag;
                // The bomb prefix is tested first because bomb tags also start with "xxtk_goal".
                // Without this order, bombs would be treated as plain goals.
                if (_tag.StartsWith("xxtk_goal_bomb"))
                {
                    if (!expBombs.Contains(i.gameObject))
                    {
                        temp.Add(i.gameObject);
                    }
                }
                else if (_tag.StartsWith("xxtk_goal"))
                {
                    
                    if(!expGoals.Contains(i.gameObject)){
                        expGoals.Add(i.gameObject);
                    }
                }
            }
            // New bombs are recorded before recursing, so each bomb's sphere is searched only once
            // and bombs in mutual range cannot recurse forever. Chained searches use
            // bombExplosionRaduis, not the radius of the first blast.
            if(temp.Count > 0){
                expBombs.AddRange(temp);
            }
            foreach(var i in temp){
                getRelationBombs(i.transform.position, bombExplosionRaduis);
            }
        }

        private void showBombEffect(List<GameObject> bombs)
        {
            foreach(var i in bombs){
                // The effect is placed at each bomb's local position under the bomb's parent. It
                // does not shrink, and BattleDisappear removes it after durationDisappear.
                var _prefab = Resources.Load<GameObject>("hitball/effects_battle/Effect_Bomb_explosion");
                var obj = GameObject.Instantiate(_prefab).transform;
                obj.SetParent(i.transform.parent);
                obj.localPosition = i.transform.localPosition;
                obj.localScale = i.transform.localScale;
                obj.gameObject.AddComponent<BattleDisappear>().SetChangeScale(false);
            }
        }

        public void doExplosion(Vector3 explosionPos, float explosionForce, float radius, GameObject startBomb = null)
        {
            GameCtrl.PlayShortSound("Sound_explosion");
            expBombs.Clear();
            expGoals.Clear();

            getRelationBombs(explosionPos, radius);
            // Effects are spawned while startBomb is still in the list, so the starting bomb also
            // gets its own blast effect.
            showBombEffect(expBombs);
            if (startBomb != null)
            {
                Destroy(startBomb);
                // Removing startBomb stops its position from adding a second push below, since its
                // force is already applied from explosionPos.
                expBombs.Remove(startBomb);
            }

            foreach (var i in expGoals)
            {
                // Glass goals are shattered instead of pushed. Other goals without a Rigidbody are
                // ignored.
                if (i.tag.StartsWith("xxtk_goal_glass"))
                {
                    doGlassBreak(i);
                }
                else
                {
                    Rigidbody rgb = i.GetComponent<Rigidbody>();
                    if (rgb != null)
                    {
                        rgb.AddExplosionForce(explosionForce, explosionPos, radius);
                        foreach (var bomb in expBombs)
                        {
                            // Each chained bomb adds its own explosion force, centered on that
                            // bomb, to every goal gathered.
                            rgb.AddExplosionForce(bombExplosionForce, bomb.transform.position, bombExplosionRaduis);
                        }
                    }
                }
            }
            foreach (var i in expBombs)
            {
                Destroy(i);
            }
        }
        public void doBombExplosion(GameObject obj){
            doExplosion(obj.transform.position, bombExplosionForce, bombExplosionRaduis, obj);
        }
        public void doGlassBreak(GameObject obj){
            GameCtrl.PlayShortSound("Sound_glassBreak");
            // Each particle renderer of the effect takes the glass object's material. The original
            // mesh is hidden at once and the object is destroyed after 0.5 s without scaling. The
            // object must have a MeshRenderer.
            var _prefab = Resources.Load<GameObject>("hitball/effects_battle/Effect_Glass_break");
            var cur = GameObject.Instantiate(_prefab).transform;
            cur.SetParent(obj.transform.parent);
            cur.localPosition = obj.transform.localPosition;
            cur.localScale = obj.transform.localScale;
            cur.gameObject.AddComponent<BattleDisappear>().SetChangeScale(false);

            var arr = cur.GetComponentsInChildren<ParticleSystemRenderer>();
            foreach(var i in arr){
                i.material = obj.GetComponent<MeshRenderer>().material;
            }
            obj.GetComponent<MeshRenderer>().enabled = false;
            obj.AddComponent<BattleDisappear>().SetChangeScale(false).SetDuration(0.5f);
        }

        public void doClearGoals(List<GameObject> objs, Transform center){
            // -1 marks that no minimum has been found yet.
            float minTime = -1;

            // 1 算延迟时间
            List<float> lsTime = new List<float>();
            foreach(var i in objs){
                var dist = Vector3.Distance(i.transform.position, center.position);
                // Delays grow with distance from the center. For example, with the default 0.5 and
                // 0.5, goals at distances 0.1 and 0.4 get 0.1 and 0.4, shifted to 0 and 0.3, so
                // the nearest goal starts at once. An empty list does nothing.
                var _time = this.ammo5ClearTime * dist / this.ammo5Raduis;
                lsTime.Add(_time);
                if(minTime < 0 || minTime > _time)
                {
                    minTime = _time;
                }
            }
            // 2 执行延迟削弱
            for(int i = 0; i < objs.Count; i++)
            {
                objs[i].AddComponent<BattleAmmo5Clear>().SetStartDelay(lsTime[i] - minTime, 0);
            }
        }
        //== 开启之门 ===============================
        public void clearKQQ(Transform trans = null)
        {
            // The search starts at transJiazi, which holds the chapter, by default.
            if (trans == null)
            {
                trans = transJiazi;
            }
            // Depth-first walk over the whole subtree, including the root itself. Destroy is
            // deferred to the end of the frame, so childCount stays stable while the loop runs.
            for (int i = 0; i < trans.childCount; i++)
            {
                clearKQQ(trans.GetChild(i));
            }
            if(trans.tag.StartsWith("xxtk_kqq"))
            {
                Destroy(trans.gameObject);
            }
        }

        // ============================================================
        public static bool isLittleVelocity(GameObject obj)
        {
            Rigidbody rgb = obj.GetComponent<Rigidbody>();
            if (rgb != null)
            {
                // True only for a speed below 0.5. An object without a Rigidbody counts as not
                // slow.
                return rgb.velocity.magnitude < 0.5f;
            }
            return false;
        }
    }
}
