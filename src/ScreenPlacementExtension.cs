/*
 * Moves a transform to one of nine screen anchors, optionally inset by a pixel offset, keeping its
 * current depth from the camera. The GameObject and Transform overloads only fill in defaults,
 * Camera.main and a zero offset. All of them forward to DoScreenPlacement, which converts the
 * chosen screen point to world space and assigns it.
 */
using UnityEngine;
 
 public static class ScreenPlacementExtension  {
	 
 
      public static void ScreenPlacement(this GameObject target, ScreenPosition position)
     {
         DoScreenPlacement( target.transform,  position,  Vector2.zero,  Camera.main);
     }
     public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera)
     {
         DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
     }
 
     public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge)
     {
         DoScreenPlacement( target.transform,  position,  pixelsFromEdge,  Camera.main);
     }
     public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
     {
         DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
     }
 
 
     public static void ScreenPlacement(this Transform target, ScreenPosition position)
     {
         DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
     }
     public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera)
     {
         DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
     }
 
     public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge)
     {
         DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
     }
     public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
     {
         DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
     }
 
 
     /// <summary>
     /// zdis, the target's z minus the camera's z, is the depth passed to ScreenToWorldPoint. Unity
     /// screen coordinates start at the bottom left, so top anchors subtract y from Screen.height
     /// and right anchors subtract x from Screen.width, which makes offsets push inward from the
     /// named edge. Example: UpperRight with offset (10, 20) on a 1920 by 1080 screen gives screen
     /// point (1910, 1060).
     /// </summary>
     private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
     {
 
         Vector3 pixelloc = Vector3.zero;
 
         float zdis = - renderingCamera.transform.position.z + target.position.z;
 
         switch (position) {
             case ScreenPosition.UpperLeft:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zdis));
                 break;
             case ScreenPosition.UpperMiddle:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width / 2) + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zdis));
                 break;
             case ScreenPosition.UpperRight:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zdis));
                 break;
             // In the middle row, y is subtracted from half the height, so a positive y moves the
             // point down. In the middle column, x is added to half the width. Screen.width / 2 is
             // integer division, so 1921 gives 960.
             case ScreenPosition.Left:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, (Screen.height / 2) - pixelsFromEdge.y, zdis));
                 break;
             case ScreenPosition.Middle:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width / 2) + pixelsFromEdge.x, (Screen.height / 2) - pixelsFromEdge.y, zdis));
                 break;
             case ScreenPosition.Right:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, (Screen.height / 2) - pixelsFromEdge.y, zdis));
                 break;
             case ScreenPosition.LowerLeft:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, zdis));
                 break;
             case ScreenPosition.LowerMiddle:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width / 2) + pixelsFromEdge.x, pixelsFromEdge.y, zdis));
                 break;
             case ScreenPosition.LowerRight:
                 pixelloc = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, zdis));
                 break;
         }
 
         // A position that matches no case leaves pixelloc at zero, so the target moves to the
         // world origin.
         target.transform.position = pixelloc;
     }
 }
