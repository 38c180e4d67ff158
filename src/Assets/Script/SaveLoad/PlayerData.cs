/*
 * Declares a Unity component class that defines no fields or methods of its own.
 */
using UnityEngine;

namespace Assets.Script.SaveLoad
{
    public class PlayerData : MonoBehaviour
    {
    }
}
