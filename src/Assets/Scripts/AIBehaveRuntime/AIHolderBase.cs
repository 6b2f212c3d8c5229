/*
 * Keeps the AI components for each player and hands one out per player number, in one of two modes
 * set by CreateAIInstances. With it off, Start instantiates every prefab once under this object,
 * and all players draw from that shared list by their SelectedAIIndex entry. With it on, each
 * player gets its own instance of the selected prefab, created on the first request, cached by
 * player number and removed by ClearAIInstances. Awake passes AlwaysAI to AlwaysAIBridge before
 * the base singleton setup.
 */
using ddNet.BaseLogic;
using ddNet.BaseLogic.AI;
using ddNet.BaseLogic.BaseModel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.AIBehaveRuntime
{
    public class AIHolderBase<T, Q, G> : zfMonoBehaviourSingleton<AIHolderBase<T, Q, G>>
        where T : IAIObject<Q,G>
        where G : IBaseGameBase
    {
        public GameObject[] AIPrefabs;
        public bool CreateAIInstances;
        public bool AlwaysAI;

        public bool UseRandomSeed;
        public long RandomSeed;

        private List<T> AIs = new List<T>();

        public int[] SelectedAIIndex = new int[] { 4, 4 };

        private Dictionary<int, T> AIInstances = new Dictionary<int, T>();

        protected override void Awake()
        {
            AlwaysAIBridge.AlwaysAI = AlwaysAI;
            base.Awake();
        }

        /// <summary>
        /// Needs Start to have filled AIs with at least two entries. That entry is initialized
        /// again as player 0 for the given game on every call.
        /// </summary>
        public T BaseAI(G game)
        {
            var result = AIs[1];
            result.Init(0, game, false);
            return result;
        }

        /// <summary>
        /// Returns a new list of the cached per-player instances. In shared mode the cache stays
        /// empty, so the list is empty.
        /// </summary>
        public List<T> AllAis()
        {
            return AIInstances.Values.ToList();
        }

        /// <summary>
        /// In shared mode this runs Init again on every call. In instance mode Init runs only when
        /// the player has no cached instance yet.
        /// </summary>
        public T SelectedAI(int playernumber)
        {
            if (!CreateAIInstances)
            {
                this.InitAI(playernumber);
                return AIs[SelectedAIIndex[playernumber]];
            }

            if (!this.AIInstances.ContainsKey(playernumber))
            {
                this.InitAI(playernumber);
            }
            return AIInstances[playernumber];
        }

        public T SelectedAI(int playernumber, G game, bool forceinit)
        {
            if (!CreateAIInstances)
            {
                this.InitAI(playernumber, game, forceinit);
                return AIs[SelectedAIIndex[playernumber]];
            }

            if (!this.AIInstances.ContainsKey(playernumber))
            {
                this.InitAI(playernumber, game, forceinit);
            }
            return AIInstances[playernumber];
        }

        public void InitAI(int playernumber)
        {
            if (!CreateAIInstances)
            {
                AIs[SelectedAIIndex[playernumber]].Init(playernumber);
                return;
            }

            // An instance already cached for this player is replaced in the dictionary, but it
            // stays a child of this object until ClearAIInstances despawns it.
            GameObject instance = Instantiate(this.AIPrefabs[this.SelectedAIIndex[playernumber]]);
            instance.transform.SetParent(this.transform);
            AIInstances[playernumber] = instance.GetComponent<T>();
            AIInstances[playernumber].Init(playernumber);
        }

        public void InitAI(int playernumber, G game, bool forceinit)
        {
            if (!CreateAIInstances)
            {
                AIs[SelectedAIIndex[playernumber]].Init(playernumber, game, forceinit);
                return;
            }

            GameObject instance = Instantiate(this.AIPrefabs[this.SelectedAIIndex[playernumber]]);
            instance.transform.SetParent(this.transform);
            AIInstances[playernumber] = instance.GetComponent<T>();
            AIInstances[playernumber].Init(playernumber, game, forceinit);
        }

        public void InitAIs(G game, bool forceinit)
        {
            int cntr = 0;
            // Player numbers come from position in the array, so a two-entry array initializes
            // players 0 and 1.
            foreach(int nr in SelectedAIIndex)
            {
                InitAI(cntr, game, forceinit);

                cntr++;
            }
        }

        public void Start()
        {
            if (!CreateAIInstances)
            {
                // Fills the shared list in prefab order, so AIs[i] matches AIPrefabs[i] and a
                // SelectedAIIndex value indexes both arrays alike.
                foreach (GameObject ai in AIPrefabs)
                {
                    GameObject instance = Instantiate(ai);
                    instance.transform.SetParent(this.transform);
                    AIs.Add(instance.GetComponent<T>());
                }
            }
        }

        public void ClearAIInstances()
        {
            if (!CreateAIInstances)
            {
                return;
            }

            // Children are collected first because despawning them while enumerating the transform
            // would change the collection being walked.
            List<GameObject> destroylist = new List<GameObject>();

            foreach (Transform child in this.transform)
            {
                destroylist.Add(child.gameObject);
            }

            foreach (GameObject ex in destroylist)
            {
                TrashMan.despawn(ex);
            }
            AIInstances.Clear();
        }
    }
}
