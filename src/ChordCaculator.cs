/*
 * Keeps per-slot state for six slots between calls and turns each call's raw values into a running
 * count. A slot enters a loop state after three hits in a row and leaves it after repeated misses.
 */
using UnityEngine;



public class ChordCaculator  {
	int ismatched = 0;
	int noteNum ;
	int[] result_count = new int[6];
	int[] wrong_count = new int[6];
	int[] inloop = new int[6];

	public int[] ProcessChord(int[] result,int nNume)
	{
		
		noteNum = nNume;
		for (int i =0 ; i < 6; i++)
		{
			
			if (inloop[i]==0)
			{
				if ( result[i] == 0)
				{
					result_count[i] = 0;
				}
				else 
				{
					result_count[i] += result[i];
				}
				// Reaching the threshold starts the loop and clears the count. For example, three
				// calls with value 1 give 1, 2, then 3, which switches the slot on and resets it
				// to 0.
				if(result_count[i] >= 3)
				{
					inloop[i] = 1;
					result_count[i] = 0;
				}
			}
			else 
			{
				if ( result[i] == 0)
				{
					if (result_count[i] != 0)
					{
						result_count[i] -= 2;
						
					}
					else 
					{

						
						wrong_count[i] +=1;

						if (wrong_count[i] >= 2)
						{
							inloop[i]=0;
							wrong_count[i] = 0;
						}
					}
				}
				else 
				{
					if (result_count[i] <= 20)
					{
						result_count[i] += result[i] * 2; 
					}
					wrong_count[i] = 0;
				}
			}
			
		}	
		// The internal array is returned, so the caller sees it change on later calls.
		return result_count;
	}


}
