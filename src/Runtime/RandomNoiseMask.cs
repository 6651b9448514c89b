/*
 * Builds the same exact-8 neighbour mask as the inner mask pass, then lets each marked cell
 * through only with probability 0.3, so a random scatter of the interior is masked. The output is
 * sized from the creator's width and height.
 */
using System;
using UnityEngine;

public class RandomNoiseMask : TileWorld.TileWorldCreator, TileWorld.IMaskBehaviour {

	public bool[,] ApplyMask(bool[,] _map, TileWorld.TileWorldCreator _creator) {
		
		bool[,] maskmap = new  bool[_map.GetLength(0), _map.GetLength(1)];

		for(int y = 0; y < _map.GetLength(1); y++) {
			for(int x = 0; x < _map.GetLength(0); x++) {
				
				int neighbourTiles = 0;

				neighbourTiles = TileWorld.TileWorldNeighbourCounter.CountInnerTerrainBlocks(_map, x, y, 1, _creator.invert);

				if(!_creator.invert) {
					if(neighbourTiles == 8) {
						maskmap[x,y] = false;
					} else {
						maskmap[x,y] = true;
					}
				} else {
					if(neighbourTiles == 8) {
						maskmap[x,y] = true;
					} else {
						maskmap[x,y] = false;
					}
				}	
			}
		}
		
		// Process maskmap which is based on CA noise to add some randomness to it		
		
		bool[,] resultmap = new  bool[_creator.width, _creator.height];

		for(int y = 0; y < _map.GetLength(1); y++) {
			for(int x = 0; x < _map.GetLength(0); x++) {
				// A fresh draw per cell: a draw below 0.3, such as 0.25, lets the first pass's
				// value through.
				float rand = UnityEngine.Random.Range(0.0f, 1.0f);

				// Without invert, every cell starts true; with invert, the array's default false
				// stays unless a marked cell wins the draw.
				if(!_creator.invert) {
					resultmap[x,y] = true;
				}

				// chance based percentage
				if(rand < 0.3f) {
					if(_creator.invert) {
						if(maskmap[x,y] == true) {
							resultmap[x,y] = true;
						}
					} else {
						if(maskmap[x,y] == false) { 
						resultmap[x,y] = false;
						}
					}
				}
			}
		}
		return resultmap;
	}
}
