/*
 * Variant of RequirementIcon. Its Initialize destroys any existing anchor without building a new
 * one and leaves iconContainer's active state alone. Its _CheckRRState builds the anchor lazily at
 * the region's link point, facing the earth centre, with no XOffset shift. Both members hide the
 * base members with new instead of overriding them, so a call made through a RequirementIcon
 * reference runs the base version.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Cameras;


namespace Assets.Script.UI
{
	public class RequirementIcon_Scenario4 : RequirementIcon 
	{
		#region MonoBehaviour  

		new public void Initialize()		
		{
			if (regionObj != null)
			{
				GameObject.Destroy(regionObj);
			}
			
			this.completeAnim = iconContainer.GetComponent<Animator>();
			this.iconContainerCanvas = iconContainer.GetComponent<CanvasGroup>();
			this._IsPopupShowing = false;
			this.panelContainer.SetActive(false);

			EventManager.Instance.OnClickEarth += OnClickEarth;
			EventManager.Instance.OnClickScreen += OnClickScreen;
		}

		/// <summary>
		/// Uses the same scan and end-of-requirement handling as the base. The anchor is recreated
		/// whenever regionObj compares equal to null, and in Unity that includes an object that has
		/// already been destroyed.
		/// </summary>
		new private bool _CheckRRState()
		{
			bool bHasRR = false;
			for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++ )
			{
				var type = WorldManager.Instance.activeReactionList[i].type;
				
				if (type != WorldReactionType.REGION_REQUIREMENT)
				    continue;
				
				if (WorldManager.Instance.activeReactionList[i].affectRegionId == this.regionId)
				{
					bHasRR = true;
					if (this.wData == null)
					{
						if (this.hideIconRoutine != null)
						{
							this.StopCoroutine(this.hideIconRoutine);
							this.hideIconRoutine = null;
						}
						
						if (iconContainer.activeSelf)
						{
							iconContainer.SetActive(false);
							iconContainer.SetActive(true);
						}
					}
					this.wData = WorldManager.Instance.activeReactionList[i];
				}
			}

			if(this.regionObj == null)
			{
				this.regionObj = new GameObject();
				this.regionObj.name = "RequirementIconPoint_" + this.regionId;
				this.regionObj.transform.position = WorldManager.Instance.GetRegionDictionary()[regionId].linkPointObject.transform.position;
				this.regionObj.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
			}
		
			if (!bHasRR)
			{
				if (this.wData != null)
				{
					if(this.completeAnim != null)
					{
						this.playAnim = true;
						this.completeAnim.StopPlayback();
						if (this.wData.result == WorldReactionData.ResultType.SUCCESS)
						{
							this.completeAnim.SetTrigger("success");
						}
						else
						{
							this.completeAnim.SetTrigger("fail");
						}
					}

					this.hideIconRoutine = this.StartCoroutine(this.HideIconContainer());
					this.wData = null;
				}
				this.HidePopup();
			}
			if(this.playAnim)
			{
				_RealizeIconPosition();
			}
			return bHasRR;
		}
		#endregion
	}
}
