using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The word list (Resources/words.txt, one lowercase word a line). It answers whether a string is a
/// word, gives random words and letters drawn by their frequency in the list, and walks the list as
/// a trie: state 0 is the start, ' ' from 0 enters the root, each letter goes one node down, and ' '
/// from a node where a word ends goes to the end state. -1 means there is no such transition.
/// </summary>
public class WordsController {
	public static WordsController instance;

	public List<char> lettersByChance;

	HashSet<string> wordSet;
	List<string> wordList;
	// Letter counts over the whole list, indexed like lettersByChance.
	List<int> letterCounts;
	int letterCountTotal;

	// Trie nodes. Node 0 is the start, node 1 the root of the words, node 2 the end state. Every
	// node has 26 children (a..z), -1 where there is none.
	const int startState = 0;
	const int rootState = 1;
	const int endState = 2;
	List<int[]> children;
	List<bool> isWordEnd;

	public WordsController() {
		instance = this;
		wordSet = new HashSet<string>();
		wordList = new List<string>();
		lettersByChance = new List<char>();
		letterCounts = new List<int>();
		letterCountTotal = 0;
		children = new List<int[]>();
		isWordEnd = new List<bool>();
		NewNode();
		NewNode();
		NewNode();

		var asset = ResourcesController.Load("words") as TextAsset;
		if(asset == null) {
			Debug.LogError("WordsController: no words list (Resources/words.txt)");
			return;
		}
		var counts = new Dictionary<char, int>();
		var lines = asset.text.Split('\n');
		for(int i = 0; i < lines.Length; i++) {
			var word = lines[i].Trim('\r').Trim();
			if(word.Length == 0 || wordSet.Contains(word))
				continue;
			wordSet.Add(word);
			wordList.Add(word);
			for(int j = 0; j < word.Length; j++) {
				counts[word[j]] = counts.ContainsKey(word[j]) ? counts[word[j]] + 1 : 1;
			}
			AddToTrie(word);
		}
		// Most frequent letters first; equal counts in alphabetical order.
		foreach(var pair in counts) {
			var index = 0;
			while(index < lettersByChance.Count && (letterCounts[index] > pair.Value || (letterCounts[index] == pair.Value && lettersByChance[index] < pair.Key)))
				index++;
			lettersByChance.Insert(index, pair.Key);
			letterCounts.Insert(index, pair.Value);
			letterCountTotal += pair.Value;
		}
		Debug.Log("WordsController: " + wordList.Count + " words, " + children.Count + " states");
	}

	int NewNode() {
		var next = new int[26];
		for(int i = 0; i < 26; i++)
			next[i] = -1;
		children.Add(next);
		isWordEnd.Add(false);
		return children.Count - 1;
	}

	void AddToTrie(string word) {
		var node = rootState;
		for(int i = 0; i < word.Length; i++) {
			var c = word[i] - 'a';
			// Only a-z go into the trie; a word with another character is left out of it.
			if(c < 0 || c >= 26)
				return;
			if(children[node][c] < 0) {
				var created = NewNode();
				children[node][c] = created;
			}
			node = children[node][c];
		}
		isWordEnd[node] = true;
	}

	public bool Contains(string word) {
		return word != null && wordSet.Contains(word);
	}

	public string RandomWord() {
		if(wordList.Count == 0)
			return null;
		return wordList[Random.Range(0, wordList.Count)];
	}

	/// <summary>
	/// A one-letter string, each letter drawn with the weight of its count in the list.
	/// </summary>
	public string LetterByChance() {
		if(letterCountTotal <= 0)
			return "a";
		var roll = Random.Range(0, letterCountTotal);
		for(int i = 0; i < lettersByChance.Count; i++) {
			roll -= letterCounts[i];
			if(roll < 0)
				return lettersByChance[i].ToString();
		}
		return lettersByChance[lettersByChance.Count - 1].ToString();
	}

	public int NextState(int state, char c) {
		if(state < 0 || state >= children.Count)
			return -1;
		if(c == ' ') {
			if(state == startState)
				return rootState;
			if(state != endState && isWordEnd[state])
				return endState;
			return -1;
		}
		if(state == startState || state == endState)
			return -1;
		var index = c - 'a';
		if(index < 0 || index >= 26)
			return -1;
		return children[state][index];
	}
}
