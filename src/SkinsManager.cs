/*
 * Loads the 52 face textures and the card back for the chosen skin from Resources, stores them by
 * suit and rank, and hands them to cards on request.
 */
using UnityEngine;

public class SkinsManager : MonoBehaviour {

    public enum Skins
    {
        Basic = 0,
        Secondary = 1
    }
	public static Skins skin;
	public static SkinsManager instance;

    Texture2D[] cardSkins;
	Texture2D hide;

	void Awake () {
		instance = this;
	}

	public static void SetSkin(Skins skin) {
		// Reloads only when the skin changes or nothing has been loaded yet.
		if(SkinsManager.skin == skin && instance.cardSkins != null)
			return;
		
		SkinsManager.skin = skin;
		instance.LoadSkins();
	}

	public void LoadSkins() {

		// Clean memory after last skin load
		if (cardSkins != null) {
			foreach (Texture2D tex in cardSkins) {
				Resources.UnloadAsset(tex);
			}
			Resources.UnloadAsset(hide);
		}

		cardSkins = new Texture2D[52];

		//load card skin
		int skinNum = (int)skin;
		for (int i = 0; i < 4; i++) {
			// Paths take the form Set{skin}/{suit}_{rank}; the back uses suit 4 and rank 0.
			string path = "Textures/Set" + skinNum + "/" + i + "_";
			for (int j = 1; j <= 13; j++) {
				string fullPath = path + j;
				instance.cardSkins [GetCardIndex(i, j)] = (Texture2D)Resources.Load (fullPath);
			}
		}

		//load packet skin
		hide = Resources.Load ("Textures/Set" + skinNum + "/4_0") as Texture2D;
	}

	public static void UpdateCardSkins()
	{
		foreach (Card card in GameScript.instance.cardList)
		{
			card.setTexture();
		}
	}

	/// <summary>
	/// Maps suit 0 to 3 and rank 1 to 13 onto 0 to 51; e.g. suit 2, rank 5 gives 30.
	/// </summary>
	int GetCardIndex(int suit, int rang) {
		return suit * 13 + rang - 1;
	}

	public static Texture2D GetSkin(Card card) {
		// Cards of the leer suit get a fresh blank 24 by 24 texture.
		if (card.hasSuit == Card.Suit.leer)
			return new Texture2D (24, 24);

		if (instance.cardSkins == null)
			throw new System.Exception("Textures not loaded yet, could not get card skin.");

		return instance.cardSkins[instance.GetCardIndex((int)card.hasSuit, (int)card.hasRang)];
	}

	public static Texture2D GetHide() {
		return instance.hide;
	}

}
