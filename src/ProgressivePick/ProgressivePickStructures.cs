/*
 * Plain data holders for a pick game: prize records, weighted prize entries, instruction entries
 * and per-round pick counts. Every class except RoundSettings is marked Serializable so Unity can
 * store it in inspector fields.
 */
using System;
using UnityEngine;

namespace ProgressivePick
{
    [Serializable]
    public class PickChestPrize
    {
        public PrizeType _type;
        public bool _isGiven;
        public double _amount;
        public int _multiplier;
        public string _formattedText;
        public int _weightIndex;
    }

    public class RoundSettings
    {
        /// <summary>
        /// Both counts start at -1 rather than 0 until something assigns them.
        /// </summary>
        public int _picks = -1, _goodpicks = -1;
    }

    [Serializable]
    public class PickChestWeight
    {
        public PrizeType _type;
        public int _quantity;
        public int _multiplier;
        public float _amount;
        public bool _guaranteed;
    }

    [Serializable]
    public class InstructionsPrize
    {
        public string _name;
        [Multiline] public string _description;
        public tk2dSprite _icon;
    }
}
