// The import/export link line between two regions (the mesh WorldManager loads from Mesh/Bidirection): the abilities that made it, on/off and colour, and the ability icons it carries from harbor to harbor.
using System.Collections.Generic;
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.GamePlay.Visual
{
    public class RegionLinkLine : MonoBehaviour
    {
        public string lineName;
        // game rounds an icon takes from the exporting harbor to the importing one
        public float transportTurns = 0.8f;

        private class Transport
        {
            public GameObject icon;
            public float progress;
        }

        private MeshRenderer _renderer;
        private readonly Dictionary<int, Transport> _transports = new Dictionary<int, Transport>();

        public int FromRegionId { get; set; }
        public int ToRegionId { get; set; }
        public List<int> AbilityIds { get; set; }
        public bool IsTurnedOn { get; set; }
        // the icons on their way
        public int PollutionPoints { get; set; }

        public void Initialize(int fromRegionId, int toRegionId, string lineName)
        {
            FromRegionId = fromRegionId;
            ToRegionId = toRegionId;
            this.lineName = lineName;
            AbilityIds = new List<int>();
            _renderer = GetComponent<MeshRenderer>();
            TurnOffLine();
        }

        public void TurnOnLine()
        {
            IsTurnedOn = true;
            _renderer.enabled = true;
            _renderer.material = WorldManager.Instance.m_linkline_cultural;
        }

        public void TurnOffLine()
        {
            IsTurnedOn = false;
            EndTransport();
            _renderer.enabled = false;
        }

        // the colour of a line whose import/export ability is learnt
        public void SetColorHighlight()
        {
            _renderer.material = WorldManager.Instance.m_linkline_economic;
        }

        // sends the icon of the index-th learnt ability of the line, unless it is still on its way
        public void StartTransport(int index, int icon)
        {
            if (_transports.ContainsKey(index))
            {
                return;
            }
            GameObject iconObj = new GameObject("Transport_" + index);
            iconObj.transform.SetParent(transform, false);
            iconObj.AddComponent<SpriteRenderer>().sprite = AbilityManager.Instance.abilityIconLearn[icon];
            _transports.Add(index, new Transport { icon = iconObj });
            PollutionPoints = _transports.Count;
        }

        public void EndTransport()
        {
            foreach (Transport transport in _transports.Values)
            {
                Destroy(transport.icon);
            }
            _transports.Clear();
            PollutionPoints = 0;
        }

        private void Update()
        {
            if (_transports.Count == 0)
            {
                return;
            }
            int line = int.Parse(lineName);
            int toHarborId = ToRegionId * 100 + line;
            Vector3 from = WorldManager.Instance.harborObjects[FromRegionId * 100 + line].transform.position;
            Vector3 to = WorldManager.Instance.harborObjects[toHarborId].transform.position;
            foreach (int index in new List<int>(_transports.Keys))
            {
                Transport transport = _transports[index];
                transport.progress += TimeManager.Instance.deltaTime / transportTurns;
                if (transport.progress < 1f)
                {
                    transport.icon.transform.position = Vector3.Lerp(from, to, transport.progress);
                    continue;
                }
                Destroy(transport.icon);
                _transports.Remove(index);
                EventManager.Instance.DispatchEvent(new IconArivedHarborEventArgs(ToRegionId, toHarborId));
            }
            PollutionPoints = _transports.Count;
        }
    }
}
