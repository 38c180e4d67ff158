// Grows a city's pollution fog (its material's "scale") from nothing to full over WorldManager.hintFogExpansionTime seconds after OnInit.
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.GamePlay.Visual
{
    public class FogAutoScale : MonoBehaviour
    {
        private float _scale = 1f;

        public void OnInit()
        {
            _scale = 0f;
        }

        private void Update()
        {
            if (_scale >= 1f)
            {
                return;
            }
            _scale = Mathf.Min(1f, _scale + Time.deltaTime / WorldManager.Instance.hintFogExpansionTime);
            GetComponent<MeshRenderer>().material.SetFloat("scale", _scale);
        }
    }
}
