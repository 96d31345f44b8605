/*
 * Fills a fixed grid of 2 columns by 3 rows with a building, a colour or an unknown marker,
 * showing only the top-left width by height block and giving each shown sprite a later appear
 * delay than the one before. It then resizes this object's AlignToNeighbour bounds to span just
 * the shown rows, and SetBounds on that component realigns it and notifies whatever is stacked on
 * it. Set returns the delay given to the last shown sprite.
 */
using UnityEngine;

public class CombinationColorGrid : MonoBehaviour
{
	const int SpritesPerRow = 2;

	const int SpritesPerColumn = 3;

	[SerializeField]
	CombinationColorSprite[] sprites;

	AlignToNeighbour aligning;

	void Start()
	{
		
	}

	void Update()
	{
		
	}

	public float SetBuildingType(BuildingType type, int width, int height, float appearDelay, float delayPerItem)
	{
		return Set(type, width, height, appearDelay, delayPerItem);
	}

	public float SetColor(PaintingColor color, int width, int height, float appearDelay, float delayPerItem)
	{
		return Set(color, width, height, appearDelay, delayPerItem);
	}

	public void SetToUnknown(int width, int height)
	{
		// A bool value picks the unknown branch in Set; no delays are used.
		Set(true, width, height, 0, 0);
	}

	public float Set(object val, int width, int height, float appearDelay, float delayPerItem)
	{
		int count = 0;
		// Sprites are read row by row, so index count is i * SpritesPerRow + j and the array needs
		// at least six entries.
		for (int i = 0; i < CombinationColorGrid.SpritesPerColumn; i++)
		{
			for (int j = 0; j < CombinationColorGrid.SpritesPerRow; j++)
			{
				if (j < width && i < height)
				{
					sprites[count].ToggleVisible(true);

					if (val is BuildingType)
					{
						sprites[count].SetBuilding((BuildingType)val, appearDelay);
					}
					else if (val is PaintingColor)
					{
						sprites[count].SetColor((PaintingColor)val, appearDelay);
					}
					else if (val is bool)
					{
						sprites[count].SetToUnknown();
					}

					// The first sprite of each shown row sits at x 0 when it is alone, otherwise
					// it is moved left by its own extents.
					if (j == 0)
					{
						if (width == 1)
						{
							sprites[count].transform.localPosition = sprites[count].transform.localPosition.ModifyX(0);
						}
						else
						{
							sprites[count].transform.localPosition = sprites[count].transform.localPosition.ModifyX(-sprites[count].GetBounds().extents.x);
						}
					}
					
					appearDelay += delayPerItem;
					
				}
				else
				{
					sprites[count].ToggleVisible(false);
				}
				
				count++;
			}
		}

		ResizeBounds(height);

		// Undoes the last step so the result is the last shown sprite's delay: delay 0.5, step 0.1
		// and a 2 by 2 block give 0.5 to 0.8, the loop ends at 0.9 and 0.8 is returned; with
		// nothing shown it returns delay minus step.
		appearDelay -= delayPerItem;
		return appearDelay;
	}

	private void ResizeBounds(int height)
	{
		// Now the index of the last shown row, and height * SpritesPerRow is that row's first sprite. A height
		// of 0 gives zero-height bounds at the top; a larger one is clipped to the rows there are.
		height = Mathf.Min(height, CombinationColorGrid.SpritesPerColumn) - 1;
		
		// Bounds are local to each sprite, so its local y is added to place them in this grid's
		// space.
		float top = sprites[0].GetComponent<AlignToNeighbour>().GetBounds().max.y + sprites[0].transform.localPosition.y;
		float bottom;
		if (height >= 0)
		{
			// E.g. height 2 leaves index 1, so the bottom comes from sprites[2], the first sprite
			// of the second row.
			bottom = sprites[height * CombinationColorGrid.SpritesPerRow].GetComponent<AlignToNeighbour>().GetBounds().min.y + sprites[height * CombinationColorGrid.SpritesPerRow].transform.localPosition.y;
		}
		else
		{
			bottom = top;
		}


		if (aligning == null)
			aligning = GetComponent<AlignToNeighbour>();

		Bounds bounds = aligning.GetBounds ();


		Vector3 v = bounds.max;

		v.y = top;


		// Only y is changed, so the x and z extent of the existing bounds are kept.
		bounds.max = v;
		
		v = bounds.min;
		v.y = bottom;
		bounds.min = v;
		aligning.SetBounds(bounds);
	}
}
