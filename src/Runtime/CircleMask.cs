/*
 * Marks cells within distance 5 of the grid center false and the rest true, or the reverse when
 * the creator's invert flag is set.
 */
using UnityEngine;

public class CircleMask : TileWorld.TileWorldCreator, TileWorld.IMaskBehaviour {

	public bool[,] ApplyMask(bool[,] _map, TileWorld.TileWorldCreator _creator) {
		bool[,] maskmap = new  bool[_map.GetLength(0), _map.GetLength(1)];
		float maxdist = 5;
		for(int x = 0; x < _creator.width; x++) {
			for(int y = 0; y <  _creator.height; y++) {
				// The center uses integer division: width 20 and height 10 give (10,5), so cell
				// (13,9), exactly 5 away, counts as inside.
				Vector2 center = new Vector2(_creator.width/2, _creator.height/2);
				Vector2 current = new Vector2(x,y);

				float dist = Vector2.Distance(center,current);

				if(dist <= maxdist) {
					if(!_creator.invert) {
						maskmap[x,y] = false;
					} else {
						maskmap[x,y] = true;
					}
				} else {
					if(!_creator.invert) {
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
