/*
 * Holds per-game option flags in a plain singleton and saves them through ISerializableData.
 * Initialize just calls Reset. Reset restores defaults for some flags and takes the Facebook login
 * state when a client exists. Serialize writes flags under the numeric text of a private enum and
 * nests DataTrackManager's own data. Deserialize reads the same keys back, so the enum order is
 * the save format.
 */
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using DataTrack;

namespace Assets.Script.Manager
{
	// note: as we did not have any static GameSetting now, just keep as simple as possible now
	public class GameSettings : Singleton<GameSettings>, ISerializableData
	{
		
		/// <summary>
		/// Field initializers set the starting values; Reset restores only some of them.
		/// </summary>
		private bool _userDisaterCreation = true;
		private bool _worldLinkLineOn = false;
		/// <summary>
		/// _autoDisasterCreation starts false by default, and neither Reset, Serialize nor
		/// Deserialize touches it.
		/// </summary>
		private bool _autoDisasterCreation;
		private bool _userDisaterEnhancement= false;
		private bool _rotationLock = true;
		private bool _IsUseOldTimePhase = true;
		private bool _IsFacebookConnected = false;
		private bool _IsEnableSecDisaster = true;
		private bool _IsEnableHumanConflict = true;
		private bool _IsEnhanceHumanConflict = false;
		/// <summary>
		/// _IsEnableDragDisaster and _IsSound are neither reset nor saved, so they keep their
		/// values for the life of the singleton.
		/// </summary>
		private bool _IsEnableDragDisaster = false;
		private bool _IsSound = true;

		public bool IsFacebookConnected
		{
			get
			{
				return _IsFacebookConnected;
			}
			set
			{
				_IsFacebookConnected = value;
			}
		}
		
		public bool IsUseOldTimePhase
		{
			get
			{
				return _IsUseOldTimePhase;
			}

			set
			{
				_IsUseOldTimePhase = value;
			}
		}

		public bool IsEnableSecDisaster
		{
			get
			{
				return _IsEnableSecDisaster;
			}

			set
			{
				_IsEnableSecDisaster = value;
			}
		}

		public bool IsEnableHumanConflict
		{
			get{
				return _IsEnableHumanConflict;
			}
			set{
				_IsEnableHumanConflict = value;
			}
		}

		public bool IsEnhanceHumanConflict
		{
			get
			{
				return _IsEnhanceHumanConflict;
			}
			set
			{
				_IsEnhanceHumanConflict = value;
			}
		}

		public bool IsEnableDragDisaster
		{
			get
			{
				return _IsEnableDragDisaster;
			}
			set
			{
				_IsEnableDragDisaster = value;
			}
		}

		public bool IsSound
		{
			get
			{
				return _IsSound;
			}
			set
			{
				_IsSound = value;
			}
		}

		public bool userDisaterCreation
		{
			get
			{
				return _userDisaterCreation;
			}
			set
			{
				_userDisaterCreation = value;
			}
		}

		public bool autoDisasterCreation
		{
			get
			{
				return _autoDisasterCreation;
			}
			set
			{
				_autoDisasterCreation = value;
			}
		}

		public bool userDisaterEnhancement
		{
			get
			{
				return _userDisaterEnhancement;
			}
			set
			{
				_userDisaterEnhancement = value;
			}
		}

		public bool rotationLock
		{
			get
			{
				return _rotationLock;
			}
			set
			{
				_rotationLock = value;
			}
		}

		/// <summary>
		/// Leaves the secondary-disaster, human-conflict, drag, sound and auto-creation flags
		/// untouched; a later Deserialize overwrites the ones it saves.
		/// </summary>
		public void Reset()
		{
			_userDisaterCreation = true;
			_worldLinkLineOn = false;
			_userDisaterEnhancement = false;
			_rotationLock = true;
			_IsUseOldTimePhase = true;
			_IsFacebookConnected = false;

			// With no Facebook client the flag stays false; otherwise it mirrors IsLogin at reset
			// time.
			if (Assets.ServiceSocial.SocialManager.Instance.facebook != null)
			{
				_IsFacebookConnected = Assets.ServiceSocial.SocialManager.Instance.facebook.IsLogin;
			}
		}

		public void Initialize()
		{
			Reset();
		}

		/// <summary>
		/// Save keys are these members' integer positions as strings, for example ROTATIONLOCK
		/// gives "3". Inserting or reordering a member shifts every later key, and older saves then
		/// read the wrong values.
		/// </summary>
		private enum SaveLoadItem
		{
			WORLDLINKLINEON
		,	USERDISASTERCREATION
		,	USERDISASTERENHANCEMENT
		,	ROTATIONLOCK
		,	ISUSEOLDTIMEPHASE
		,	ISENABLESECDISASTER
		,	ISENABLEHUMANCONFLICT
		,   ISENHANCEHUMANCONFLICT
		,   DATATRACKMANAGER
		,   ISUSEHIGHQUALITY
		}

		private string T(SaveLoadItem item)
		{
			return ((int)item).ToString();
		}


		public virtual System.Collections.Generic.Dictionary<string, object> Serialize(SerializationContext context)
		{
			System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();

			data[T(SaveLoadItem.WORLDLINKLINEON)] = _worldLinkLineOn;
			data[T(SaveLoadItem.USERDISASTERCREATION)] = _userDisaterCreation;
			data[T(SaveLoadItem.USERDISASTERENHANCEMENT)] = _userDisaterEnhancement;
			data[T(SaveLoadItem.ROTATIONLOCK)] = _rotationLock;
			data[T(SaveLoadItem.ISUSEOLDTIMEPHASE)] = _IsUseOldTimePhase;
			data[T(SaveLoadItem.ISENABLESECDISASTER)] = _IsEnableSecDisaster;
			data[T(SaveLoadItem.ISENABLEHUMANCONFLICT)] = _IsEnableHumanConflict;
			data[T(SaveLoadItem.ISENHANCEHUMANCONFLICT)] = _IsEnhanceHumanConflict;
			// DataTrackManager's data is nested as one dictionary under key "8".
			data[T(SaveLoadItem.DATATRACKMANAGER)] = DataTrackManager.Instance.Serialize(context);

			return data;
		}
		public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			// Convert.ToBoolean accepts a stored bool as well as text such as "True".
			_worldLinkLineOn = System.Convert.ToBoolean(data[T(SaveLoadItem.WORLDLINKLINEON)]);
			_userDisaterCreation = System.Convert.ToBoolean(data[T(SaveLoadItem.USERDISASTERCREATION)]);
			_userDisaterEnhancement = System.Convert.ToBoolean(data[T(SaveLoadItem.USERDISASTERENHANCEMENT)]);
			_rotationLock = System.Convert.ToBoolean(data[T(SaveLoadItem.ROTATIONLOCK)]);

			_IsUseOldTimePhase = System.Convert.ToBoolean(data[T(SaveLoadItem.ISUSEOLDTIMEPHASE)]);
			_IsEnableSecDisaster = System.Convert.ToBoolean(data[T(SaveLoadItem.ISENABLESECDISASTER)]);
			_IsEnableHumanConflict = System.Convert.ToBoolean(data[T(SaveLoadItem.ISENABLEHUMANCONFLICT)]);
			_IsEnhanceHumanConflict = System.Convert.ToBoolean(data[T(SaveLoadItem.ISENHANCEHUMANCONFLICT)]);
			// The nested entry is wrapped back into a CWDictionary before it goes to
			// DataTrackManager, mirroring how Serialize nested it.
			CWDictionary<string, object> dtData = new CWDictionary<string, object>(data[T(SaveLoadItem.DATATRACKMANAGER)] as System.Collections.Generic.Dictionary<string, object>);
			DataTrackManager.Instance.Deserialize(context, dtData);

		}
	}
}
