/*
 * Break particle effect: Play tints the renderer's material through _Color, sets the start size
 * and emits one burst of the given count at time zero.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Effect
{
    [AddComponentMenu("Game/Effect/Broken")]
    public class Broken : MonoBehaviour
    {
        public ParticleSystem brokenParticleSystem;
        public Renderer brokenRenderer;

        public Broken()
        {
        }

        /// <summary>
        /// 播放特效
        /// </summary>
        /// <param name="color">颜色</param>
        /// <param name="size">尺寸</param>
        /// <param name="count">粒子数量</param>
        public void Play( Color color , float size , int count )
        {
            var main = brokenParticleSystem.main;
            
            brokenRenderer.material.SetColor( "_Color" , color );
            main.startSize = size;
            // count is cast to short, and the single-element array replaces any bursts set earlier
            // on the emission module.
            ParticleSystem.Burst[] burst = new ParticleSystem.Burst[1] { new ParticleSystem.Burst( 0f , (short)count ) };
            brokenParticleSystem.emission.SetBursts( burst );
            brokenParticleSystem.Play( );
        }
    }
}
