// The melting state of an ice block: a sea-level-rising disaster (DisasterIcemelt) melts it over the disaster's life time; shown by the material's "meltProgress", saved with the Block.
using System;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>
    /// Initialize must run first: it fetches the renderer that _ApplyMeltState writes to, and Reset
    /// and Deserialize both depend on _ApplyMeltState.
    /// </summary>
    public class IceMelting : MonoBehaviour
    {
        private MeshRenderer _renderer;
        // 0 frozen .. 1 melted
        private float _meltProgress;
        // game rounds the melting takes; 0 while no disaster melts the block
        private float _meltTurns;

        public void Initialize()
        {
            _renderer = GetComponent<MeshRenderer>();
            Reset();
        }

        public void Reset()
        {
            _meltProgress = 0f;
            _meltTurns = 0f;
            _ApplyMeltState();
        }

        public void InitMeltState(DisasterIcemelt disaster)
        {
            // Only the duration is set here; _meltProgress keeps its value, so melting continues
            // from wherever it stands.
            _meltTurns = disaster.lifeTime;
        }

        private void Update()
        {
            // Nothing is written while no disaster melts the block or once it is fully melted.
            if (_meltTurns <= 0f || _meltProgress >= 1f)
            {
                return;
            }
            // For example, with _meltTurns 4 and a deltaTime of 0.5, progress rises by 0.125 per
            // frame and is complete after 8 frames; Min caps it at 1.
            _meltProgress = Mathf.Min(1f, _meltProgress + TimeManager.Instance.deltaTime / _meltTurns);
            _ApplyMeltState();
        }

        private void _ApplyMeltState()
        {
            foreach (Material material in _renderer.materials)
            {
                material.SetFloat("meltProgress", _meltProgress);
            }
        }

        #region Save&Load
        /// <summary>
        /// Each entry's number is its save key, so the order must stay as it is for saves to load.
        /// </summary>
        private enum SaveLoadItem
        {
            MELTPROGRESS,
            MELTTURNS
        }

        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data[T(SaveLoadItem.MELTPROGRESS)] = _meltProgress;
            data[T(SaveLoadItem.MELTTURNS)] = _meltTurns;
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Convert.ToSingle accepts whatever numeric type the loaded value holds.
            _meltProgress = Convert.ToSingle(data[T(SaveLoadItem.MELTPROGRESS)]);
            _meltTurns = Convert.ToSingle(data[T(SaveLoadItem.MELTTURNS)]);
            // The loaded progress is shown at once; Update then continues melting if _meltTurns is
            // positive and progress is below 1.
            _ApplyMeltState();
        }
        #endregion
    }
}
