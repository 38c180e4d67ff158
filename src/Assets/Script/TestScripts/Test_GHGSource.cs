/*
 * Drives two cloud particle effects on one source object from a shared greenhouse gas point total.
 * OnUpdateCloudParticle is the entry point. Above this source's trigger limit, it lazily
 * instantiates black and orange particle prefabs from the Test_GHGSourceVisualEffect singleton and
 * records their authored start values. It then scales emission, size and lifetime from those
 * values. At or below the limit, it destroys both clouds. The singleton must exist before the
 * first call above the limit, because the prefabs and the maximum are read from it.
 */
using UnityEngine;
namespace Assets.Script.TestScripts
{
	public class Test_GHGSource : MonoBehaviour
	{
		/// <summary>
		/// Points must exceed this value before clouds appear, and it is also the zero point for
		/// the growth formulas in _UpdateCloudParticle.
		/// </summary>
		public int m_triggerGHGLimit;
		/// <summary>
		/// Only the value 2 switches both clouds to the Mesh1 prefab variants; every other value,
		/// including the default -1, uses the plain prefabs.
		/// </summary>
		public int m_sourceId = -1;
		private bool _isPolluted;

		public bool IsPolluted
		{
			get {return _isPolluted;} 
			set {_isPolluted = value;} 
		}

		// Use this for initialization
		void Start () 
		{
		
		}
		
		// Update is called once per frame
		void Update () 
		{
		
		}
		// GHG visual
		private GameObject cloudBlackObject;
		private GameObject cloudOrangeObject;

		private ParticleSystem cloudBlackParticle;
		private ParticleSystem cloudOrangeParticle;

		/// <summary>
		/// Baselines are read from each fresh instance, so scaling is always applied to the
		/// authored values and never compounds across updates.
		/// </summary>
		private float cloudBlackParticle_StartSize;
		private float cloudOrangeParticle_StartSize;

		private float cloudBlackParticle_StartEmitRate;
		private float cloudOrangeParticle_StartEmitRate;

		private float cloudBlackParticle_StartLifetime;
		private float cloudOrangeParticle_StartLifetime;
		public void OnUpdateCloudParticle (int currentGHGPoints)
		{
			if (currentGHGPoints > m_triggerGHGLimit)
			{
				_CreateCloudParticle();
				// Prevent effect from changing when points exceed the maximum
				if (currentGHGPoints <= Test_GHGSourceVisualEffect.Instance.m_maxGHGLimit)
					_UpdateCloudParticle(currentGHGPoints);
			} else 
			{
				_DestryCloudParticle();
			}
		}

		private void _CreateCloudParticle ()
		{
			if ( cloudBlackObject == null)
			{
				if (m_sourceId == 2)
				{
					// City
					cloudBlackObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudBlackMesh1.gameObject);
				} else 
				{
					cloudBlackObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudBlack.gameObject);
				}
				cloudBlackObject.transform.SetParent(this.transform, false);
				cloudBlackParticle = cloudBlackObject.GetComponent<ParticleSystem>();
				cloudBlackParticle_StartSize = cloudBlackParticle.startSize; 
				cloudBlackParticle_StartEmitRate = cloudBlackParticle.emissionRate; 
				cloudBlackParticle_StartLifetime = cloudBlackParticle.startLifetime;
			}

			if ( cloudOrangeObject == null)
			{
				if (m_sourceId == 2)
				{
					// City
					cloudOrangeObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudOrangeMesh1.gameObject);
				} else
				{
					cloudOrangeObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudOrange.gameObject);
				}
				cloudOrangeObject.transform.SetParent(this.transform, false);
				cloudOrangeParticle = cloudOrangeObject.GetComponent<ParticleSystem>();
				cloudOrangeParticle_StartSize = cloudOrangeParticle.startSize; 
				cloudOrangeParticle_StartEmitRate = cloudOrangeParticle.emissionRate; 
				cloudOrangeParticle_StartLifetime = cloudOrangeParticle.startLifetime;
			}


		}

		/// <summary>
		/// Unity treats destroyed objects as null, so the next _CreateCloudParticle call
		/// instantiates both clouds again and re-reads their baselines.
		/// </summary>
		private void _DestryCloudParticle ()
		{
			Destroy(cloudBlackObject);
			Destroy(cloudOrangeObject);
		}
		/// <summary>
		/// The integer excess above the trigger is divided by a float. With trigger 20 and 50
		/// points, the excess of 30 doubles emission (1 + 30/30) and multiplies size and lifetime
		/// by 2.5 (1 + 30/20). It is only reached after _CreateCloudParticle has set both particle
		/// references.
		/// </summary>
		private void _UpdateCloudParticle (int currentGHGPoints)
		{
			cloudBlackParticle.emissionRate = cloudBlackParticle_StartEmitRate * (1f + (currentGHGPoints- m_triggerGHGLimit) / 30f);
			cloudOrangeParticle.emissionRate = cloudOrangeParticle_StartEmitRate * (1f + (currentGHGPoints- m_triggerGHGLimit) / 30f);
			cloudBlackParticle.startSize = cloudBlackParticle_StartSize * (1f + (currentGHGPoints - m_triggerGHGLimit) /20f);
			cloudOrangeParticle.startSize = cloudOrangeParticle_StartSize * (1f + (currentGHGPoints -m_triggerGHGLimit) /20f);	
			cloudBlackParticle.startLifetime = cloudBlackParticle_StartLifetime * (1f + (currentGHGPoints -m_triggerGHGLimit) /20f);
			cloudOrangeParticle.startLifetime = cloudOrangeParticle_StartLifetime * (1f + (currentGHGPoints -m_triggerGHGLimit) /20f);
		}
	}
}
