/*
 * Carries a card together with a count, a wound value or a comparison amount. Values a constructor
 * doesn't set keep their defaults of amount 1, compareAmount -1 and wounds 0. GetName forwards to
 * the card.
 */
using NowhereProphet.AssetPrototypes;

// Use this for animations or flying UI icons
public class ConflictCardMiniWrapper
{
    public Card card;
    public int wounds;
    public int amount = 1;
    public int compareAmount = -1;

    public ConflictCardMiniWrapper(Card card)
    {
        this.card = card;
    }

    public ConflictCardMiniWrapper(Card card, int wounds)
    {
        this.card = card;
        this.wounds = wounds;
    }

    public ConflictCardMiniWrapper(Card card, int amount, int compareAmount)
    {
        this.card = card;
        this.amount = amount;
        this.compareAmount = compareAmount;
    }

    public string GetName()
    {
        return card.GetDisplayName();
    }
}
