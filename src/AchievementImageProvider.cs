using System.Collections.Generic;
using UnityEngine;

public class AchievementImageProvider {

	/*
	 * Image provider for the sprite sheets under SPRITE_SHEET_PATH, cached by sheet name
	 */
	
   	private const string SPRITE_SHEET_PATH = "sprite-sheets/{0}";

   	private Dictionary<string, Sprite[]> images = new Dictionary<string, Sprite[]>();

   	public AchievementImageProvider(){
   	}

    // Loads a sprite sheet from Resources under SPRITE_SHEET_PATH
   	public void loadSpriteSheet(string sheetName)
    {
    	// Only loads in sprite sheet if it doesnt exist
        if(images.ContainsKey(sheetName)) return;
        Sprite[] imagelist = Resources.LoadAll<Sprite>(string.Format(SPRITE_SHEET_PATH, sheetName));
        

        Debug.Log(imagelist != null);
        // Add throws on a duplicate key; the ContainsKey check above keeps each sheet name loaded
        // once.
        images.Add(sheetName, imagelist);


    }


    public Sprite getImage(string sheetName, int idx){
    	// In case image isn't in dictionary, loads in the sprite, then return
    	if(!images.ContainsKey(sheetName)) loadSpriteSheet(sheetName);
    	// idx must be below the sheet's sprite count; a sheet with no sprites is cached as an
    	// empty array, so every index throws.
    	return images[sheetName][idx];
    }



}
