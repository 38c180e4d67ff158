/*
 * Marks the attached game object so that it survives scene loads, from its first Awake onward.
 */
using UnityEngine;

namespace Assets.Script.Cameras
{
    public class CameraMoveCollider : MonoBehaviour 
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }

}
