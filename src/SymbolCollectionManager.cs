/*
 * Holds three scene-assigned Symbol references and has no behavior of its own.
 */
using UnityEngine;

public class SymbolCollectionManager : MonoBehaviour
{
    public Symbol _starSymbol;
    public Symbol _tourneySymbol;
    public Symbol _jackpotSymbol;
}
