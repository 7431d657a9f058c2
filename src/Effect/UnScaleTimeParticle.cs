/*
 * Advances the attached ParticleSystem by unscaled frame time each Update, so the effect keeps
 * playing when Time.timeScale is lowered or zero.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Effect
{
    [AddComponentMenu( "Game/Effect/UnScaleTimeParticle" )]
    public class UnScaleTimeParticle : MonoBehaviour
    {
        private ParticleSystem _particleSystem;

        public UnScaleTimeParticle( )
        {
        }

        private void Awake( )
        {
            _particleSystem = GetComponent<ParticleSystem>( );
        }

        private void Update( )
        {
            _particleSystem.Simulate( Time.unscaledDeltaTime , true , false );
        }
    }
}
