/*
 * Keeps the recent non-extra stones, newest first, and counts them in CurrentIndex, which starts
 * at -1 so the first stone gets 0. It adds a stone whenever SpawnController announces one that is
 * not extra. Once the list grows past activeStonesLimit, it freezes and drops the oldest. Other
 * code reads the stack through GetStone, where 0 is the current stone and 1 the previous.
 */
using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using BravoVio.StackEyes.Gameplay.Game.Stack.Spawners;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack
{
    public class StackController : MonoBehaviour, IResettable
    {
        [Header("Settings")]
        [SerializeField] private int activeStonesLimit;
        [Header("Dependencies")]
        [SerializeField] private SpawnController spawnController;
        [SerializeField] private StoneFreezer stoneFreezer;
        private List<Stone> stones;
        private int currentIndex;

        public int StonesCount
        {
            get { return stones.Count; }
        }

        public int CurrentIndex
        {
            get { return currentIndex; }
        }

        private void Awake()
        {
            // Built in Awake so the list exists before OnEnable subscribes and any stone arrives.
            stones = new List<Stone>();
        }

        private void Start()
        {
            currentIndex = -1;
        }

        public void Reset()
        {
            currentIndex = -1;
            stones.Clear();
        }

        private void OnEnable()
        {
            spawnController.OnStoneCreated += ProcessStoneCreated;
        }

        private void OnDisable()
        {
            if (spawnController != null)
            {
                spawnController.OnStoneCreated -= ProcessStoneCreated;
            }
        }

        private void ProcessStoneCreated(Stone stone)
        {
            if (!stone.Extra)
            {
                AddStone(stone);
            }
        }

        public void AddStone(Stone stone)
        {
            currentIndex++;
            stones.Insert(0, stone);
            CleanUp();
        }

        private void CleanUp()
        {
            // One stone is added per call, so removing one keeps the count at the limit; with a
            // limit of 5, the sixth stone freezes the oldest.
            if (stones.Count > activeStonesLimit)
            {
                var lastStone = stones.Last();
                stoneFreezer.Freeze(lastStone);
                stones.RemoveAt(stones.Count - 1);
            }
        }

        public Stone GetCurrentStone()
        {
            return GetStone(0);
        }

        public Stone GetPreviousStone()
        {
            return GetStone(1);
        }

        public Stone GetStone(int index)
        {
            // Returns null past the end, for example GetPreviousStone with only one stone.
            return stones.Count > index ? stones[index] : null;
        }
    }
}
