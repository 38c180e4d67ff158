// The level's behaviour system (where behaviac's workspace stood): runs the AI agents' behaviour once every game turn.
using System.Collections.Generic;
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.AI
{
    /// <summary>
    /// Runs each registered agent's Exec once whenever TimeManager.gameTime changes, not on every
    /// frame.
    /// </summary>
    public class BehaviorSystem : MonoBehaviour
    {
        public static BehaviorSystem Instance { get; set; }

        private readonly List<AI_Leo> m_Agents = new List<AI_Leo>();
        private int m_LastTurn;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        // a fresh workspace for the level's agents, its clock at the current turn
        public bool Init()
        {
            m_Agents.Clear();
            // Because the clock starts at the current turn, the first tick waits until the turn
            // advances.
            m_LastTurn = TimeManager.Instance.gameTime;
            return true;
        }

        public void AddAgent(AI_Leo agent)
        {
            // Duplicates are ignored, so an agent gets one Exec per turn.
            if (!m_Agents.Contains(agent))
            {
                m_Agents.Add(agent);
            }
        }

        void Update()
        {
            if (TimeManager.Instance == null || TimeManager.Instance.gameTime == m_LastTurn)
            {
                return;
            }
            m_LastTurn = TimeManager.Instance.gameTime;
            for (int i = 0; i < m_Agents.Count; i++)
            {
                m_Agents[i].Exec();
            }
        }
    }
}
