/*
 * Abstract base for each solitaire variant that sits on the GameScript object. A static factory
 * picks the concrete component by game type. The abstract members are the hooks GameScript calls
 * for layout, start, per-frame update, input events and reset. The shared helpers act on every
 * card in GameScript.instance.cardList. Undo and redo reach the cards through ProceedAcrossMoves,
 * which rewinds each card to GameScript.moveNumber. Card flights run as coroutines on this
 * component and read the shared static cardAnimSpeed.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseGame : MonoBehaviour
{
    /// <summary>
    /// Set to true by ProceedAcrossMoves and by GameScript.fireUpdate; nothing in this class clears
    /// it.
    /// </summary>
    public bool isUpdateNeccessary = false;

    public abstract void CalculatePositions(DeviceOrientation orientation, bool start = false);
    public abstract void InitGame();
    public abstract void UpdateGame(GameScript.GameState state);
    public abstract void OnEvent(EventType type, DragCard card);
    public abstract void ResetGame();
    public abstract Pile getPile(GameObject hitGameobject);
    public abstract void turnDeck(params int[] args);

	/// <summary>
	/// Создает обьект игры, в зависимости от выбранной игры.
	/// </summary>
	/// <returns>Объект игры, произошедший от BaseGame.</returns>
	/// <param name="gameType">Game type.</param>
	/// <param name="objToAttach">Obj to attach.</param>
	public static BaseGame InstantiateGame(GameScript.Game gameType, GameObject objToAttach)
	{
		// Adds the matching component to objToAttach. Collection falls through to null, so that
		// value produces no game.
		switch (gameType) 
		{
		case GameScript.Game.ClassicSolitaire:
			return objToAttach.AddComponent<Solitaire>();

		case GameScript.Game.Spider:
			return objToAttach.AddComponent<Spider>();

		case GameScript.Game.FreeCell:
			return objToAttach.AddComponent<FreeCell>();

		case GameScript.Game.Pyramid:
			return objToAttach.AddComponent<Pyramid> ();

        case GameScript.Game.TriPeaks:
            return objToAttach.AddComponent<TriPeaks>();
		}

		return null;
	}

    /// <summary>
    /// Runs on every mouse press. During an animation the speed becomes so large that one
    /// MoveTowards step covers any distance, so running flights finish at once. Otherwise the
    /// normal speed of 8 is restored.
    /// </summary>
    public void BreakAnimation()
    {
        if (GameScript.gameState == GameScript.GameState.animating)
        {
            GameScript.cardAnimSpeed = 9999999f;
        }
        else
        {
            GameScript.cardAnimSpeed = 8;
        }
    }

    public void InitCardStates()
    {
        foreach (Card card in GameScript.instance.cardList)
        {
            card.Init();
        }
    }

    /// <summary>
    /// Every card rewinds to the state stored for the current moveNumber, which GameScript.UndoRedo
    /// has already moved by one before calling this.
    /// </summary>
    public virtual void ProceedAcrossMoves(bool undo)
    {
        foreach (Card card in GameScript.instance.cardList)
        {
            card.ReverseToState(GameScript.moveNumber);
        }
        isUpdateNeccessary = true;
    }

    public void MoveCardToPosition(Card card, Pile destination, float speed)
    {
        StartCoroutine(MoveCardToPosRoutine(card, destination, speed));
    }

    public IEnumerator MoveCardToPosRoutine(Card card, Pile destination, float speed = -1)
    {
        // -1 means "use the shared animation speed", read once when the coroutine starts.
        if (speed == -1)
        {
            speed = GameScript.cardAnimSpeed;
        }

        float YDelta = 0f;

        // On a non-empty table pile the card lands 0.09 below the top card, so the cards beneath
        // stay visible.
        if (destination.GetType() == typeof(pileTable) && destination.count() != 0)
            YDelta = 0.09f;

        Vector3 target;
        //droptarget может быть null, когда карта кидается на пустую стопку
        if (destination.lastCard() != null)
            target = new Vector3(destination.lastCard().gameobject.transform.position.x, destination.lastCard().gameobject.transform.position.y - YDelta, destination.lastCard().gameobject.transform.position.z);
        else
            target = new Vector3(destination.gameobject.transform.position.x, destination.gameobject.transform.position.y - YDelta, destination.gameobject.transform.position.z);
        // The target is recomputed every frame because the pile's last card may itself still be
        // moving. The loop ends once the card is within 0.5 units of the target.
        while (Vector3.Distance(card.gameobject.transform.position, target) > 0.5f)
        {
            if (destination.lastCard() != null)
                target = new Vector3(destination.lastCard().gameobject.transform.position.x, destination.lastCard().gameobject.transform.position.y - YDelta, destination.lastCard().gameobject.transform.position.z);
            else
                target = new Vector3(destination.gameobject.transform.position.x, destination.gameobject.transform.position.y - YDelta, destination.gameobject.transform.position.z);
            // Depth is pinned to -3 for the whole flight, whatever the pile's own depth.
            target.z = -3;
			// Step is speed × deltaTime × squared distance to the pile object × 0.3, so a far card
			// moves fast and slows near the pile. Example: speed 8, 1/60 s and distance 3 give
			// 0.133 × 9 × 0.3 ≈ 0.36 units.
			Vector3 pos = Vector3.MoveTowards (card.gameobject.transform.position, target, speed * Time.deltaTime *(card.gameobject.transform.position - destination.gameobject.transform.position).sqrMagnitude * 0.3f);
			card.gameobject.transform.position = pos;
            yield return new WaitForEndOfFrame();
        }

		// TriPeaks tracks the card in flight; clearing it here marks the flight as done.
		if (GameScript.game == GameScript.Game.TriPeaks)
			((TriPeaks)GameScript.instance.currentGame).animatedCard = null;
    }

    public void SaveCardsState()
    {
        foreach (Card card in GameScript.instance.cardList)
        {
            card.SaveCurrentStateToPrevious();
        }
    }

	public virtual string GetInfo()
	{
		return "info from BaseGame script.\n";
	}
}
