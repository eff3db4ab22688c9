/*
 * Tints one of the renderer's materials once at start, then scrolls that material's texture by
 * uvAnimationRate per second.
 */
using UnityEngine;

 public class PanelRayz : MonoBehaviour {
     public int materialIndex = 0;
     public Color32 color;
     public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
     public string textureName = "_MainTex";
 	 Vector2 uvOffset = Vector2.zero;
 
     void Start() {
         GetComponent<Renderer>().materials[ materialIndex ].SetColor("_TintColor", color);
     }
 
     void LateUpdate() {
         // The offset keeps growing while the renderer is disabled, so the texture jumps ahead
         // when the renderer is enabled again.
         uvOffset += ( uvAnimationRate * Time.deltaTime );
         if( GetComponent<Renderer>().enabled ) {
             GetComponent<Renderer>().materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
         }
     }
 }
