/*
 * Sets a camera viewport to full width, with height equal to the screen aspect divided by the
 * target aspect, and can optionally pin it to the top.
 */
using UnityEngine;

public class CameraUtils {
	
	public static void AdaptCamera(Camera camera, float targetAspectRatio, bool adaptPosition=false) 
	{
		float screenWidth = ViewUtils.ScreenWidth;
		float screenHeight = ViewUtils.ScreenHeight;
		
		float currentAspectRatio = screenWidth/screenHeight;
		// Example: a 1.6 screen aspect and a 2.0 target give a ratio of 0.8, so the height is 0.8
		// and, with adaptPosition, y is 0.2.
		float ratio = currentAspectRatio / targetAspectRatio;
		
		Rect newRect = camera.rect;
		newRect.width = 1;
		newRect.height = ratio;
		
		if(adaptPosition) {
			newRect.x = 0;
			newRect.y = 1 - ratio;
		}

		camera.rect = newRect;
	}
}
