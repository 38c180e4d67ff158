/*
 * Singleton that holds the shared greenhouse gas point total, the cloud prefabs that sources
 * instantiate, and the list of sources. Changing the points does not refresh any clouds, so
 * OnUpdateGHGVisualEffect must be called afterwards to push the total to every listed source.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Script.TestScripts
{
	/// <summary>
	/// use for managing visual effect in the game
	/// </summary>
	public class Test_GHGSourceVisualEffect : MonoBehaviour
	{
		private static Test_GHGSourceVisualEffect _instance;
		public List<Test_GHGSource> m_GHGSourceList;
		public int m_maxGHGLimit = 60;

		// GHG 
		public ParticleSystem cloudBlack;
		public ParticleSystem cloudOrange;

		public ParticleSystem cloudBlackMesh1;
		public ParticleSystem cloudOrangeMesh1;
		public void OnUpdateGHGVisualEffect()
		{
			foreach (Test_GHGSource item in m_GHGSourceList)
			{
				item.OnUpdateCloudParticle(CurrentGHGPoints);
			}
		}
		
		int _currentGHGPoints = 0;
		public int CurrentGHGPoints
		{
			get { return _currentGHGPoints;}
			set { _currentGHGPoints = value;}
		}
		/// <summary>
		/// Clamps after adding: with max 60, 55 plus 10 gives 60, and 5 minus 20 gives 0. The
		/// CurrentGHGPoints setter itself does no clamping.
		/// </summary>
		public void AddCurrentGHGPoints (int step)
		{
			CurrentGHGPoints += step;
			if (CurrentGHGPoints > m_maxGHGLimit)
				CurrentGHGPoints = m_maxGHGLimit;
			else if (CurrentGHGPoints < 0)
				CurrentGHGPoints = 0;
		}

		public static Test_GHGSourceVisualEffect Instance
		{
			get { return _instance; }
		}
		/// <summary>
		/// A second instance removes only this component and returns; the first keeps its
		/// GameObject across scene loads.
		/// </summary>
		void Awake()
		{
			if (_instance)
			{
				Destroy(this);
				return;
			}
			DontDestroyOnLoad(this);
			_instance = this;
		}


		// Use this for initialization
		void Start () 
		{
		
		}
		
		// Update is called once per frame
		void Update () 
		{
		}
	}
}
