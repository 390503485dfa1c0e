using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class ParallaxStep : MonoBehaviour {

	private static ChoiceComparer choiceComparer = new ChoiceComparer();

	// Variables
	
	public Choice[] choices;
	
	public ParallaxStep next;

	/// <summary>
	/// blockDifficultyIndex[d] is the first index in sortedChoices with difficulty d or higher, or
	/// sortedChoices.Length if none.
	/// </summary>
	private int[] blockDifficultyIndex;

	private Choice[] sortedChoices;

	public class ChoiceComparer : System.Collections.IComparer {
        int System.Collections.IComparer.Compare(object x, object y) {
            return ((Choice)x).block.GetComponent<Block>().difficulty - ((Choice)y).block.GetComponent<Block>().difficulty;
        }
    }

	[System.Serializable]
	public class Choice {
		// Variables
		public GameObject block;
		public int p;
	}

	// Procedural Methods
	
	public string GetFullName() {
		return transform.parent.parent.name+"."+transform.parent.name+"."+transform.name;
	}

	/// <summary>
	/// Difficulties must lie in 0..6 to fit the 7-slot index.
	/// </summary>
	public void SortBlocksByDifficulty() {
		System.Array.Sort(sortedChoices, choiceComparer);
		for (int i = 0; i < blockDifficultyIndex.Length; i++) {
			blockDifficultyIndex[i] = sortedChoices.Length;
		}
		for (int i = 0; i < sortedChoices.Length; i++) {
			int difficulty = sortedChoices[i].block.GetComponent<Block>().difficulty;
			for (int d = difficulty; d >= 0 && blockDifficultyIndex[d] == sortedChoices.Length; d--) {
				blockDifficultyIndex[d] = i;
			}
		}
	}

	// Handle Input Methods

	public GameObject GetRandomChoice(int lowerDifficulty, int upperDifficulty) {
		// upperDifficulty+1 must have an entry, so upperDifficulty is at most 5.
		return _GetRandomChoice(blockDifficultyIndex[lowerDifficulty], blockDifficultyIndex[upperDifficulty + 1] - 1);
	}

	public GameObject GetRandomChoice() {
		//  Calculate the sum of all of the chances 
		int sum = 1;		
		for (int i = 0; i < choices.Length; i++) {
			sum += choices[i].p;
		}
		
		//  Get a random integer from 1 to sum - 1
		int rnd = Random.Range(1, sum);
		
		//  Loop through our choices
		int prevsum = 0;
		int thissum = 0;
		for (int i = 0, count = choices.Length; i < count; i++)
		{
			thissum = prevsum + choices[i].p;
			if (rnd > prevsum && rnd <= thissum)
			{
				return choices[i].block;
			}
			prevsum = thissum;
		}
		
		Utils.LogError("Random choice out of bounds!");
		
		return null;
	}

	private GameObject _GetRandomChoice(int lower, int upper) {
		//  Calculate the sum of all of the chances 
		int sum = 1;		
		for (int i = lower; i <= upper; i++) {
			sum += sortedChoices[i].p;
		}
		
		//  Get a random integer from 1 to sum - 1
		int rnd = Random.Range(1, sum);
		
		//  Loop through our choices
		int prevsum = 0;
		int thissum = 0;
		for (int i = lower; i <= upper; i++)
		{
			thissum = prevsum + sortedChoices[i].p;
			if (rnd > prevsum && rnd <= thissum)
			{
				// The chosen block drops to weight 0, unless it is alone in the range, and others gain
				// 10, so repeats are unlikely; if all weights in range are 0 the draw fails.
				for (int j = lower; j <= upper; j++) {
					if (i == j && lower < upper) {
						sortedChoices[j].p = 0;
					}
					else {
						sortedChoices[j].p += 10;
					}
				}

				return sortedChoices[i].block;
			}
			prevsum = thissum;
		}
		
		Utils.LogError("Random choice out of bounds: lower = {0}, upper = {1}, sum = {2}, rnd = {3}", lower, upper, sum, rnd);
		
		return null;
	}

	// MonoBehaviour Methods
	
	void Start () {
		// Seven difficulty levels, 0..6.
		blockDifficultyIndex = new int[7];
		sortedChoices = new Choice[choices.Length];
		System.Array.Copy(choices, sortedChoices, choices.Length);
	}

	void Update () {
	}
}
