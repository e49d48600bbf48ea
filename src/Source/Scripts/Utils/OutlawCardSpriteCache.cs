using UnityEngine;
using System.Collections.Generic;

//Outlaw sprite cache class to hold the SMOutlaw ID and the respective sprites. Used in conjuction to the SMOutlaw object to generate the corresponding sprites easily.
public static class OutlawCardSpriteCache
{
	//The dictionary structure to hold the SMOutlaw ID, and a stack of respective Sprite objects
	private static readonly Dictionary <string, Stack<OutlawCardSpriteData>> spriteCacheMap = new Dictionary<string, Stack<OutlawCardSpriteData>> ();
	
	//Returns the sprite instance for the given outlaw card view
	public static void Return (string smOutlawId, OutlawCardView outlawCardView)
	{
		// A view with no portrait sprite is not cached. Returning the same view twice pushes two
		// entries sharing the same sprites.
		if (outlawCardView.outlaw.sprite == null) {
			return;
		}
		
		Stack <OutlawCardSpriteData> cachedStack;
		spriteCacheMap.TryGetValue (smOutlawId, out cachedStack);
		if (cachedStack == null) {
			cachedStack = new Stack<OutlawCardSpriteData> ();
			spriteCacheMap [smOutlawId] = cachedStack;
		}
		// Constructor order is outlaw, foreground, background.
		cachedStack.Push (new OutlawCardSpriteData (outlawCardView.outlaw.sprite, outlawCardView.foreground.sprite, outlawCardView.background.sprite));
	}
	
	//Returns the sprite instance for the given SMOutlaw
	public static void Return (SMOutlaw smOutlaw, OutlawCardView outlawCardView)
	{
		Return (smOutlaw.Id, outlawCardView);
	}
	
	//Determines whether any cached sprite instance for the given smOutlawId contained in the spriteCacheMap dictionary
	public static bool Contains (string smOutlawId)
	{
		// False both for an unknown id and for an id whose stack has been emptied.
		return spriteCacheMap.ContainsKey (smOutlawId) && spriteCacheMap [smOutlawId].Count > 0;
	}
	
	//Applies the apt sprites instance for the given SMOutlaw to the outlaw card view
	public static void Apply (SMOutlaw smOutlaw, OutlawCardView outlawCardView)
	{
		// Get pops the entry, so a cached set goes to one view only. When no usable set is cached,
		// the sprites are loaded from the outlaw's asset ids instead.
		OutlawCardSpriteData cardSpriteData = Get (smOutlaw.Id);
		
		if (cardSpriteData != null && cardSpriteData.OutlawSprite != null) {
			outlawCardView.Init (cardSpriteData.OutlawSprite, cardSpriteData.BackgroundSprite, cardSpriteData.ForegroundSprite);
		} else {
			outlawCardView.Init (smOutlaw._image.Id, smOutlaw._element._minicardBackgroundImage.Id, smOutlaw._element._minicardForegroundImage.Id, smOutlaw.portraitZoom, smOutlaw.portraitReg);
		}
	}
	
	//Clears all sprites from spriteCacheMap
	public static void ClearAll ()
	{
		// Only drops the cache's references; the sprites themselves are not destroyed here.
		spriteCacheMap.Clear ();
	}
	
	//Returns an instance of sprite for the given SMOutlaw ID
	private static OutlawCardSpriteData Get (string smOutlawId)
	{
		// Stack order: the most recently returned set is reused first.
		if (Contains (smOutlawId)) {
			//Gets the target Sprite object from the Stack of Sprite objects
			Stack <OutlawCardSpriteData> smOutlawCards = spriteCacheMap [smOutlawId];
			return smOutlawCards.Pop ();
		}
		return null;
	}
}

public class OutlawCardSpriteData
{
	public OutlawCardSpriteData (Sprite outlawSprite, Sprite foregroundSprite, Sprite backgroundSprite)
	{
		OutlawSprite = outlawSprite;
		ForegroundSprite = foregroundSprite;
		BackgroundSprite = backgroundSprite;
	}
	
	public Sprite OutlawSprite { get; private set;
	}

	public Sprite ForegroundSprite { get; private set;
	}

	public Sprite BackgroundSprite { get; private set;
	}
}
