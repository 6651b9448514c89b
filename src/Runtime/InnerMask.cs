/*
 * Marks a cell false when the neighbour counter, given radius 1 and the invert flag, returns
 * exactly 8, and true for any lower count; the invert flag swaps both values. The result has the
 * input's dimensions, and the input map is only read.
 */
using UnityEngine;

public class InnerMask : TileWorld.TileWorldCreator, TileWorld.IMaskBehaviour  {

	public bool[,] ApplyMask(bool[,] _map, TileWorld.TileWorldCreator _creator) {
		bool[,] maskmap = new bool[_map.GetLength(0), _map.GetLength(1)];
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
		return maskmap;
	}
}
