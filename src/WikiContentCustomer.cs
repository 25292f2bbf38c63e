/*
 * Wiki entry for a customer type that shows patience and tips from the linked CustomerTypeSO when
 * one is assigned and not destroyed, and serialized values otherwise. The private helpers copy
 * that customer's sprites and build localization terms from the asset name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Wiki Content", menuName = "Wiki/Content/Customer")]
public class WikiContentCustomer : WikiContentSO
{
    
    [SerializeField] private int patience;
    [SerializeField] private int tips;
    /// <summary>
    /// The pattern match plus Unity's bool conversion rejects destroyed objects; an
    /// eatDurationMod.mul of 1.5 gives floor(4.5) = 4.
    /// </summary>
    public int Patience => lockCheck is CustomerTypeSO { } customer && customer ? Mathf.FloorToInt(3 * customer.eatDurationMod.mul) : patience;
    public float Tips => lockCheck is CustomerTypeSO { } customer && customer ? Mathf.FloorToInt(1 * customer.bonusTipsMod.mul) : tips; 

    private void AssignSprite()
    {
        if(lockCheck is CustomerTypeSO { } customer && customer)
            contentSprite = customer.sprites.ToArray();
    }

    private void AssignLoc()
    {
        titleLoc = new() { mTerm = $"Customer/{name}/Title" };
        contentLoc = new[] 
        {
            new I2.Loc.LocalizedString() {mTerm = $"Customer/{name}/Tutorial" },
        };
    }
}
