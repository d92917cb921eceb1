/*
 * Serialises every card's rank, suit, pile, position and flags into one string in PlayerPrefs, and
 * parses that string back into SavedCard objects. SaveGameState walks GameScript.instance.cardList
 * after a header of three entries: the move number and two game values, for Spider the gathered
 * piles and the difficulty, for TriPeaks the deals finished and left, for the others 0 and the
 * difficulty.
 * LoadCardStates splits the same string first on '.' and then on '-'. A separate integer flag
 * records whether a save exists. DeleteSave clears both the string and the flag, so later loads
 * return null. GetSaveDifficulty reads only the header and never parses cards.
 */
using UnityEngine;

public static class StateSaver {

	// Stores info about all cards in all piles
	private const string key = "cardStates";

	// Symbol that separates info about one card in many
	private const char fieldSeparator = '-';

	// Symbol, that sepatates cards in many piles
	private const char stateSeparator = '.';

	// Symbol, that shows that save exists
	private const string keyCheck = "saveExists";

	/// <summary>
	/// Creates and saves string, contains all cards positions
	/// and their visibility
	/// </summary>
	public static void SaveGameState()
	{
		// State string contains states for all cards
		// cards are separated with '.'
		// properties of card are separated with '-'
		//
		// All states look like this:
		// rang-suit-pile-positionInPile-isVisible-breaksTheChain-hasScored.rang-...
		// make sure to parse them correct

		string stateString = GameScript.moveNumber.ToString () + '.';
		// Save two more header entries: additional data for spider and triPeaks, else 0 and the difficulty
		switch (GameScript.game) {
		// Spider adds the gathered-piles count and the difficulty as their own '.'-closed fields,
		// so a Spider save has three header entries before the first card.
		case GameScript.Game.Spider:
			stateString = stateString + ((Spider)GameScript.instance.currentGame).pilesGathered.ToString() + '.';
			stateString = stateString + ((int)GameScript.instance.difficulty).ToString() + '.';
			break;
		case GameScript.Game.TriPeaks:
			stateString += ((TriPeaks)GameScript.instance.currentGame).dealsFinished.ToString() + '.';
			stateString += ((TriPeaks)GameScript.instance.currentGame).dealsLeft.ToString() + '.';
			break;
		default:
			stateString = stateString + "0." + ((int)GameScript.instance.difficulty).ToString() + '.';
			break;
		}

		foreach (Card card in GameScript.instance.cardList) {

            // Getting all the properties of the card 
			CardState state = card.GetCurrentState();

			// Every card field is followed by '-', the last one included, and the card is closed
			// by '.'. A pile name that contains either symbol would shift the fields when they are
			// parsed.
			stateString = stateString + ((int)card.hasRang).ToString() + fieldSeparator;
			stateString = stateString + ((int)card.hasSuit).ToString() + fieldSeparator;
			stateString = stateString + card.getPile ().getPileName () + fieldSeparator;
			stateString = stateString + state.positionInPile.ToString () + fieldSeparator;
			stateString = stateString + (state.isVisible ? 1 : 0).ToString () + fieldSeparator;
			stateString = stateString + (state.breaksTheChain ? 1 : 0).ToString () + fieldSeparator;
			stateString = stateString + (state.hasScored ? 1 : 0).ToString () + fieldSeparator;
			stateString += stateSeparator;

		}

		// The string and the flag are written together, and SaveExists looks only at the flag.
		PlayerPrefs.SetString (key, stateString);
		PlayerPrefs.SetInt (keyCheck, 1);

	}

	/// <summary>
	/// Loads the states of all the cards
	/// </summary>
	/// <returns>The card states.</returns>
	public static SavedCard[] LoadCardStates(out int move, out int additional, out int difficulty) {
		string savedstate = PlayerPrefs.GetString(key);

        // In case of missing save
		if (savedstate == string.Empty) {
			// An empty string, whether nothing was ever saved or DeleteSave cleared it, yields -1
			// for all three outputs and a null array.
			move = -1;
			additional = -1;
			difficulty = -1;
			return null;
		}

		// The '.' written after the last card makes the final split entry empty.
		string[] cards = savedstate.Split(stateSeparator);
		Debug.Log (cards[0]);
		move = int.Parse(cards[0]);
		additional = int.Parse(cards[1]);
		difficulty = int.Parse (cards [2]);

		// For a Spider save with two cards, 'move.piles.diff.c1.c2.' splits into six entries:
		// three header entries, two cards and one empty entry. That gives an array of 6 - 4 = 2,
		// and c1 at index 3 is stored at slot 0.
		SavedCard[] deck = new SavedCard[cards.Length - 4];

        // Additional data is storing in [0], [1], [2], so the cards start at [3]
		for (int i = 3; i < cards.Length; ++i)
		{
			// Entries shorter than four characters, such as the empty trailing one, are skipped. A
			// card entry is always longer because it holds seven fields and seven '-' symbols.
			if (cards[i].Length < 4)
				continue;
			
			// The trailing '-' produces an eighth, empty property that is never read.
			string[] properties = cards [i].Split (fieldSeparator);
			SavedCard card = new SavedCard ();

			card.rank = (Card.Rang)int.Parse (properties [0]);
			card.suit = (Card.Suit)int.Parse (properties [1]);
			card.pile = properties [2];
			card.posInPile = int.Parse (properties [3]);
			// Only the value 1 reads as true, and any other number reads as false.
			card.isVisible = int.Parse (properties [4]) == 1;
			card.breaksTheChain = int.Parse (properties [5]) == 1;
			card.hasScored = int.Parse (properties [6]) == 1;

			deck [i - 3] = card;

		}
		return deck;
	}

	/// <summary>
	/// Gets the save difficulty or easy if it's not
	/// </summary>
	/// <returns>The save difficulty.</returns>
	public static GameScript.GameDifficulty GetSaveDifficulty() {
		string savedstate = PlayerPrefs.GetString(key);

		// In case of missing save
		if (savedstate == string.Empty) {
			return GameScript.GameDifficulty.easy;
		}

		// The difficulty comes from the third '.'-separated entry, which is the slot where every
		// save but TriPeaks' writes it.
		string[] cards = savedstate.Split(stateSeparator);
		return (GameScript.GameDifficulty)int.Parse (cards [2]);
	}

	/// <summary>
	/// Determines if there's a state
	/// </summary>
	/// <returns><c>true</c> if there's, <c>false</c> otherwise.</returns>
	public static bool SaveExists() {
		// PlayerPrefs.GetInt returns 0 for a missing key, so this reports false until the first
		// save.
		return PlayerPrefs.GetInt (keyCheck) == 1;
	}

	/// <summary>
	/// Deletes the save
	/// </summary>
	public static void DeleteSave() {
		// Storing an empty string instead of deleting the key makes LoadCardStates take its
		// empty-save branch.
		PlayerPrefs.SetString (key, string.Empty);
		PlayerPrefs.SetInt (keyCheck, 0);
	}
}

/// <summary>
/// Class, that stores state of one card
/// </summary>
public class SavedCard {
	/// <summary>
	/// These fields hold the seven values of one saved card entry, in the order they are written.
	/// </summary>
	public Card.Rang rank;
	public Card.Suit suit;
	public string pile;
	public int posInPile;
	public bool isVisible;
	public bool breaksTheChain;
	public bool hasScored;

	/// <summary>
	/// For Debug purpose
	/// </summary>
	/// <returns>The string.</returns>
	public override string ToString ()
	{
		return 
			rank.ToString()+" "+suit.ToString()+" "+ 
			"in " +pile + 
			" at position "+posInPile +
			", visibility "+ isVisible+
			" breaksTheChain "+ breaksTheChain;
	}
}
