/*
 * Holds an editor-assigned renderer, and SetColor tints it by setting its material's _Color
 * property.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Effect
{
    [AddComponentMenu( "Game/Effect/CarPart" )]
    public class CarPart: MonoBehaviour
    {
        //编辑器变量
        public Renderer blockRenderer;

        public CarPart( )
        {
        }
        
        public void SetColor( Color color )
        {
            blockRenderer.material.SetColor( "_Color" , color );
        }
    }
}
