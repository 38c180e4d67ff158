/*
 * Finds the BarContainer child and its bg, red, yellow, green and mask children by path, and
 * caches them. Each property looks up its child on first use and keeps the result. A missing child
 * stays null and is searched for again on the next access. Initialize refreshes all six at once,
 * which also replaces cached references after the hierarchy changes.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Script.Manager;
using Assets.Script.Localization;

public class SourceContainer : MonoBehaviour 
{
	#region Interface
	
	public Transform BarContainer
	{
		get
		{
			if (this._BarContainer == null)
			{
				this._BarContainer = this.transform.FindChild("BarContainer");
			}
			return this._BarContainer;
		}
	}
	
	public Transform Bg
	{
		get
		{
			if (this._Bg == null)
			{
				this._Bg = this.transform.FindChild("BarContainer/bg");
			}
			return this._Bg;
		}
	}
	public Transform Red
	{
		get
		{
			if (this._Red == null)
			{
				this._Red = this.transform.FindChild("BarContainer/red");
			}
			return this._Red;
		}
	}
	public Transform Yellow
	{
		get
		{
			if (this._Yellow == null)
			{
				this._Yellow = this.transform.FindChild("BarContainer/yellow");
			}
			return this._Yellow;
		}
	}
	public Transform Green
	{
		get
		{
			if (this._Green == null)
			{
				this._Green = this.transform.FindChild("BarContainer/green");
			}
			return this._Green;
		}
	}
	public Transform Mask
	{
		get
		{
			if (this._Mask == null)
			{
				this._Mask = this.transform.FindChild("BarContainer/mask");
			}
			return this._Mask;
		}
	}
	
	/// <summary>
	/// Call this after children are added or replaced, because the lazy getters search only while
	/// their field is null.
	/// </summary>
	public void Initialize()
	{
		this._BarContainer = this.transform.FindChild("BarContainer");
		this._Bg = this.transform.FindChild("BarContainer/bg");
		this._Red = this.transform.FindChild("BarContainer/red");
		this._Yellow = this.transform.FindChild("BarContainer/yellow");
		this._Green = this.transform.FindChild("BarContainer/green");
		this._Mask = this.transform.FindChild("BarContainer/mask");
	}
	
	#endregion
	
	#region Local Variable & Notify
	
	#region BarContainer

	protected Transform _BarContainer;
	protected Transform _Bg;
	protected Transform _Red;
	protected Transform _Yellow;
	protected Transform _Green;
	protected Transform _Mask;
	
	#endregion
	
	#endregion
}
