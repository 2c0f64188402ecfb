using UnityEngine;

/// <summary>
/// Burst of particles around a star or an award; Reset plays the burst again from the start.
/// </summary>
public class RadialParticlesScript : MonoBehaviour {

	public void Reset (bool withChildren) {

		ParticleSystem particles = GetComponent<ParticleSystem>();
		particles.Stop(withChildren);
		particles.Clear(withChildren);
		particles.Play(withChildren);

	}

}
