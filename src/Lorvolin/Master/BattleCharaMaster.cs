/*
 * Stores battle character rows in a ScriptableObject asset, one Param per character. Each row
 * holds its names and resource name, init values paired with float up rates, three attack blocks,
 * a belongings entry, a seal-release item, two attendants' release items, an expedition id array,
 * and a few ints, strings and a flag. Every field is private and serialized by Unity and is
 * exposed through a get/set property with no checks. SetData copies every field from another row,
 * and only the expedition id array gets a fresh copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class BattleCharaMaster : ScriptableObject
    {
        /// <summary>
        /// Starts empty rather than null. Rows stay in list order, and nothing here looks them up
        /// or checks that Id values are unique.
        /// </summary>
        public List<Param> param = new List<Param>();



        /// <summary>
        /// Must stay [System.Serializable] so the rows in param are saved with the asset. Any new
        /// field also needs a matching property and a line in SetData, or SetData will leave that
        /// field at its old value.
        /// </summary>
        [System.Serializable]
        public class Param
        {
            /// <summary>
            /// Identifier of the row; SetData copies it, but nothing here checks it for uniqueness.
            /// </summary>
            [SerializeField]
            int id;
            /// <summary>
            /// name, shortName and resourceName are three separate strings, and nothing in this
            /// class fills in a default when one is null or empty.
            /// </summary>
            [SerializeField]
            string name;
            [SerializeField]
            string shortName;
            [SerializeField]
            string resourceName;
            /// <summary>
            /// species is stored as a raw int, and this class defines no mapping for its values.
            /// </summary>
            [SerializeField]
            int species;
            /// <summary>
            /// From here to luckUpRate the fields come in pairs, an int init value followed by a
            /// float up rate, for attack, speed, dex and luck. The row only stores each pair;
            /// nothing in this class combines the two values.
            /// </summary>
            [SerializeField]
            int initAttack;
            [SerializeField]
            float attackUpRate;
            [SerializeField]
            int initSpeed;
            [SerializeField]
            float speedUpRate;
            [SerializeField]
            int initDex;
            [SerializeField]
            float dexUpRate;
            [SerializeField]
            int initLuck;
            [SerializeField]
            float luckUpRate;
            /// <summary>
            /// Attack 1 has only an effect id and two float rates. Attacks 2 and 3 below also carry
            /// a name, an init rate, an up rate and a basic time.
            /// </summary>
            [SerializeField]
            int attack1Effect;
            /// <summary>
            /// The Adv and DisAdv rates are two separate floats for each attack; both are copied
            /// unchanged, and neither is derived from the other.
            /// </summary>
            [SerializeField]
            float attack1EffectAdvRate;
            [SerializeField]
            float attack1EffectDisAdvRate;
            /// <summary>
            /// Attack 2 block of seven fields, laid out field for field like the attack 3 block
            /// that starts at attack3Name.
            /// </summary>
            [SerializeField]
            string attack2Name;
            [SerializeField]
            float attack2InitRate;
            [SerializeField]
            float attack2UpRate;
            [SerializeField]
            int attack2Effect;
            [SerializeField]
            float attack2EffectAdvRate;
            [SerializeField]
            float attack2EffectDisAdvRate;
            /// <summary>
            /// attack2BasicTime is an int while the rates around it are floats; SetData copies it
            /// without any conversion.
            /// </summary>
            [SerializeField]
            int attack2BasicTime;
            /// <summary>
            /// Attack 3 block, with the same seven-field shape and order as attack 2.
            /// </summary>
            [SerializeField]
            string attack3Name;
            [SerializeField]
            float attack3InitRate;
            [SerializeField]
            float attack3UpRate;
            [SerializeField]
            int attack3Effect;
            [SerializeField]
            float attack3EffectAdvRate;
            [SerializeField]
            float attack3EffectDisAdvRate;
            [SerializeField]
            int attack3BasicTime;
            /// <summary>
            /// belongingsId is an int id followed by its float belongingsEffectUpRate.
            /// </summary>
            [SerializeField]
            int belongingsId;
            [SerializeField]
            float belongingsEffectUpRate;
            /// <summary>
            /// The seal-release item is an id, an int initial quantity and a float quantity up
            /// rate. This class holds the three values but computes no quantity from them.
            /// </summary>
            [SerializeField]
            int releaseSealItemId;
            [SerializeField]
            int initReleaseSealItemQuantity;
            [SerializeField]
            float releaseSealItemQuantityUpRate;
            /// <summary>
            /// Attendant 1 and attendant 2 each have three slots, and each slot is an item id
            /// followed by its int quantity. That gives twelve ints in a fixed order: attendant
            /// first, then slot 1 to 3, then id before quantity.
            /// </summary>
            [SerializeField]
            int attendant1ReleaseItemId1;
            [SerializeField]
            int attendant1ReleaseItem1Quantity;
            [SerializeField]
            int attendant1ReleaseItemId2;
            [SerializeField]
            int attendant1ReleaseItem2Quantity;
            [SerializeField]
            int attendant1ReleaseItemId3;
            [SerializeField]
            int attendant1ReleaseItem3Quantity;
            /// <summary>
            /// Attendant 2 repeats attendant 1's six fields in the same order.
            /// </summary>
            [SerializeField]
            int attendant2ReleaseItemId1;
            [SerializeField]
            int attendant2ReleaseItem1Quantity;
            [SerializeField]
            int attendant2ReleaseItemId2;
            [SerializeField]
            int attendant2ReleaseItem2Quantity;
            [SerializeField]
            int attendant2ReleaseItemId3;
            [SerializeField]
            int attendant2ReleaseItem3Quantity;
            /// <summary>
            /// This array is serialized and may be null on a row built in code; SetData copies it
            /// as null.
            /// </summary>
            [SerializeField]
            int[] expeditionAdvIds;
            /// <summary>
            /// protectionType is a raw int, and its values carry no meaning within this class.
            /// </summary>
            [SerializeField]
            int protectionType;
            /// <summary>
            /// cv and illust are plain strings, and SetData copies them by reference.
            /// </summary>
            [SerializeField]
            string cv;
            [SerializeField]
            string illust;
            /// <summary>
            /// For a row built in code, isEnabled starts as false, because bool fields default to
            /// false.
            /// </summary>
            [SerializeField]
            bool isEnabled;

            #region property
            /// <summary>
            /// Every property in this region reads or writes its field directly, with no validation
            /// or change notification, so a set value takes effect on this row at once.
            /// </summary>
            public int Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    id = value;
                }
            }
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    name = value;
                }
            }
            public string ShortName
            {
                get
                {
                    return this.shortName;
                }
                set
                {
                    shortName = value;
                }
            }
            public string ResourceName
            {
                get
                {
                    return this.resourceName;
                }
                set
                {
                    resourceName = value;
                }
            }
            public int Species
            {
                get
                {
                    return this.species;
                }
                set
                {
                    species = value;
                }
            }
            /// <summary>
            /// The init and up-rate properties return the stored values unchanged; no value is
            /// computed from a pair here.
            /// </summary>
            public int InitAttack
            {
                get
                {
                    return this.initAttack;
                }
                set
                {
                    initAttack = value;
                }
            }
            public float AttackUpRate
            {
                get
                {
                    return this.attackUpRate;
                }
                set
                {
                    attackUpRate = value;
                }
            }
            public int InitSpeed
            {
                get
                {
                    return this.initSpeed;
                }
                set
                {
                    initSpeed = value;
                }
            }
            public float SpeedUpRate
            {
                get
                {
                    return this.speedUpRate;
                }
                set
                {
                    speedUpRate = value;
                }
            }
            public int InitDex
            {
                get
                {
                    return this.initDex;
                }
                set
                {
                    initDex = value;
                }
            }
            public float DexUpRate
            {
                get
                {
                    return this.dexUpRate;
                }
                set
                {
                    dexUpRate = value;
                }
            }
            public int InitLuck
            {
                get
                {
                    return this.initLuck;
                }
                set
                {
                    initLuck = value;
                }
            }
            public float LuckUpRate
            {
                get
                {
                    return this.luckUpRate;
                }
                set
                {
                    luckUpRate = value;
                }
            }
            public int Attack1Effect
            {
                get
                {
                    return this.attack1Effect;
                }
                set
                {
                    attack1Effect = value;
                }
            }
            public float Attack1EffectAdvRate
            {
                get
                {
                    return this.attack1EffectAdvRate;
                }
                set
                {
                    attack1EffectAdvRate = value;
                }
            }
            public float Attack1EffectDisAdvRate
            {
                get
                {
                    return this.attack1EffectDisAdvRate;
                }
                set
                {
                    attack1EffectDisAdvRate = value;
                }
            }
            public string Attack2Name
            {
                get
                {
                    return this.attack2Name;
                }
                set
                {
                    attack2Name = value;
                }
            }
            public float Attack2InitRate
            {
                get
                {
                    return this.attack2InitRate;
                }
                set
                {
                    attack2InitRate = value;
                }
            }
            public float Attack2UpRate
            {
                get
                {
                    return this.attack2UpRate;
                }
                set
                {
                    attack2UpRate = value;
                }
            }
            public int Attack2Effect
            {
                get
                {
                    return this.attack2Effect;
                }
                set
                {
                    attack2Effect = value;
                }
            }
            public float Attack2EffectAdvRate
            {
                get
                {
                    return this.attack2EffectAdvRate;
                }
                set
                {
                    attack2EffectAdvRate = value;
                }
            }
            public float Attack2EffectDisAdvRate
            {
                get
                {
                    return this.attack2EffectDisAdvRate;
                }
                set
                {
                    attack2EffectDisAdvRate = value;
                }
            }
            public int Attack2BasicTime
            {
                get
                {
                    return this.attack2BasicTime;
                }
                set
                {
                    attack2BasicTime = value;
                }
            }
            public string Attack3Name
            {
                get
                {
                    return this.attack3Name;
                }
                set
                {
                    attack3Name = value;
                }
            }
            public float Attack3InitRate
            {
                get
                {
                    return this.attack3InitRate;
                }
                set
                {
                    attack3InitRate = value;
                }
            }
            public float Attack3UpRate
            {
                get
                {
                    return this.attack3UpRate;
                }
                set
                {
                    attack3UpRate = value;
                }
            }
            public int Attack3Effect
            {
                get
                {
                    return this.attack3Effect;
                }
                set
                {
                    attack3Effect = value;
                }
            }
            public float Attack3EffectAdvRate
            {
                get
                {
                    return this.attack3EffectAdvRate;
                }
                set
                {
                    attack3EffectAdvRate = value;
                }
            }
            public float Attack3EffectDisAdvRate
            {
                get
                {
                    return this.attack3EffectDisAdvRate;
                }
                set
                {
                    attack3EffectDisAdvRate = value;
                }
            }
            public int Attack3BasicTime
            {
                get
                {
                    return this.attack3BasicTime;
                }
                set
                {
                    attack3BasicTime = value;
                }
            }
            public int BelongingsId
            {
                get
                {
                    return this.belongingsId;
                }
                set
                {
                    belongingsId = value;
                }
            }
            public float BelongingsEffectUpRate
            {
                get
                {
                    return this.belongingsEffectUpRate;
                }
                set
                {
                    belongingsEffectUpRate = value;
                }
            }
            public int ReleaseSealItemId
            {
                get
                {
                    return this.releaseSealItemId;
                }
                set
                {
                    releaseSealItemId = value;
                }
            }
            public int InitReleaseSealItemQuantity
            {
                get
                {
                    return this.initReleaseSealItemQuantity;
                }
                set
                {
                    initReleaseSealItemQuantity = value;
                }
            }
            public float ReleaseSealItemQuantityUpRate
            {
                get
                {
                    return this.releaseSealItemQuantityUpRate;
                }
                set
                {
                    releaseSealItemQuantityUpRate = value;
                }
            }
            public int Attendant1ReleaseItemId1
            {
                get
                {
                    return this.attendant1ReleaseItemId1;
                }
                set
                {
                    attendant1ReleaseItemId1 = value;
                }
            }
            public int Attendant1ReleaseItem1Quantity
            {
                get
                {
                    return this.attendant1ReleaseItem1Quantity;
                }
                set
                {
                    attendant1ReleaseItem1Quantity = value;
                }
            }
            public int Attendant1ReleaseItemId2
            {
                get
                {
                    return this.attendant1ReleaseItemId2;
                }
                set
                {
                    attendant1ReleaseItemId2 = value;
                }
            }
            public int Attendant1ReleaseItem2Quantity
            {
                get
                {
                    return this.attendant1ReleaseItem2Quantity;
                }
                set
                {
                    attendant1ReleaseItem2Quantity = value;
                }
            }
            public int Attendant1ReleaseItemId3
            {
                get
                {
                    return this.attendant1ReleaseItemId3;
                }
                set
                {
                    attendant1ReleaseItemId3 = value;
                }
            }
            public int Attendant1ReleaseItem3Quantity
            {
                get
                {
                    return this.attendant1ReleaseItem3Quantity;
                }
                set
                {
                    attendant1ReleaseItem3Quantity = value;
                }
            }
            public int Attendant2ReleaseItemId1
            {
                get
                {
                    return this.attendant2ReleaseItemId1;
                }
                set
                {
                    attendant2ReleaseItemId1 = value;
                }
            }
            public int Attendant2ReleaseItem1Quantity
            {
                get
                {
                    return this.attendant2ReleaseItem1Quantity;
                }
                set
                {
                    attendant2ReleaseItem1Quantity = value;
                }
            }
            public int Attendant2ReleaseItemId2
            {
                get
                {
                    return this.attendant2ReleaseItemId2;
                }
                set
                {
                    attendant2ReleaseItemId2 = value;
                }
            }
            public int Attendant2ReleaseItem2Quantity
            {
                get
                {
                    return this.attendant2ReleaseItem2Quantity;
                }
                set
                {
                    attendant2ReleaseItem2Quantity = value;
                }
            }
            public int Attendant2ReleaseItemId3
            {
                get
                {
                    return this.attendant2ReleaseItemId3;
                }
                set
                {
                    attendant2ReleaseItemId3 = value;
                }
            }
            public int Attendant2ReleaseItem3Quantity
            {
                get
                {
                    return this.attendant2ReleaseItem3Quantity;
                }
                set
                {
                    attendant2ReleaseItem3Quantity = value;
                }
            }
            /// <summary>
            /// This getter hands out the row's own array, not a copy as SetData makes, so a caller
            /// that changes an element changes the row. The setter likewise stores the caller's
            /// array without copying, so both holders share it.
            /// </summary>
            public int[] ExpeditionAdvIds
            {
                get
                {
                    return this.expeditionAdvIds;
                }
                set
                {
                    expeditionAdvIds = value;
                }
            }
            public int ProtectionType
            {
                get
                {
                    return this.protectionType;
                }
                set
                {
                    protectionType = value;
                }
            }
            public string Cv
            {
                get
                {
                    return this.cv;
                }
                set
                {
                    cv = value;
                }
            }
            public string Illust
            {
                get
                {
                    return this.illust;
                }
                set
                {
                    illust = value;
                }
            }
            /// <summary>
            /// IsEnabled only stores the flag; this class never filters its rows by it.
            /// </summary>
            public bool IsEnabled
            {
                get
                {
                    return this.isEnabled;
                }
                set
                {
                    isEnabled = value;
                }
            }
            #endregion

            /// <summary>
            /// SetData
            /// </summary>
            /// <param name="param"></param>
            public virtual void SetData(Param param)
            {
                // Copies every field from param in declaration order. Value-type fields are copied
                // as values, and string fields share the same string objects, which is harmless
                // because strings are immutable. A null param throws on this line before any field
                // changes. Because the method is virtual, an override that adds fields must copy
                // them itself.
                this.id = param.id;
                this.name = param.name;
                this.shortName = param.shortName;
                this.resourceName = param.resourceName;
                this.species = param.species;
                this.initAttack = param.initAttack;
                this.attackUpRate = param.attackUpRate;
                this.initSpeed = param.initSpeed;
                this.speedUpRate = param.speedUpRate;
                this.initDex = param.initDex;
                this.dexUpRate = param.dexUpRate;
                this.initLuck = param.initLuck;
                this.luckUpRate = param.luckUpRate;
                this.attack1Effect = param.attack1Effect;
                this.attack1EffectAdvRate = param.attack1EffectAdvRate;
                this.attack1EffectDisAdvRate = param.attack1EffectDisAdvRate;
                this.attack2Name = param.attack2Name;
                this.attack2InitRate = param.attack2InitRate;
                this.attack2UpRate = param.attack2UpRate;
                this.attack2Effect = param.attack2Effect;
                this.attack2EffectAdvRate = param.attack2EffectAdvRate;
                this.attack2EffectDisAdvRate = param.attack2EffectDisAdvRate;
                this.attack2BasicTime = param.attack2BasicTime;
                this.attack3Name = param.attack3Name;
                this.attack3InitRate = param.attack3InitRate;
                this.attack3UpRate = param.attack3UpRate;
                this.attack3Effect = param.attack3Effect;
                this.attack3EffectAdvRate = param.attack3EffectAdvRate;
                this.attack3EffectDisAdvRate = param.attack3EffectDisAdvRate;
                this.attack3BasicTime = param.attack3BasicTime;
                this.belongingsId = param.belongingsId;
                this.belongingsEffectUpRate = param.belongingsEffectUpRate;
                this.releaseSealItemId = param.releaseSealItemId;
                this.initReleaseSealItemQuantity = param.initReleaseSealItemQuantity;
                this.releaseSealItemQuantityUpRate = param.releaseSealItemQuantityUpRate;
                this.attendant1ReleaseItemId1 = param.attendant1ReleaseItemId1;
                this.attendant1ReleaseItem1Quantity = param.attendant1ReleaseItem1Quantity;
                this.attendant1ReleaseItemId2 = param.attendant1ReleaseItemId2;
                this.attendant1ReleaseItem2Quantity = param.attendant1ReleaseItem2Quantity;
                this.attendant1ReleaseItemId3 = param.attendant1ReleaseItemId3;
                this.attendant1ReleaseItem3Quantity = param.attendant1ReleaseItem3Quantity;
                this.attendant2ReleaseItemId1 = param.attendant2ReleaseItemId1;
                this.attendant2ReleaseItem1Quantity = param.attendant2ReleaseItem1Quantity;
                this.attendant2ReleaseItemId2 = param.attendant2ReleaseItemId2;
                this.attendant2ReleaseItem2Quantity = param.attendant2ReleaseItem2Quantity;
                this.attendant2ReleaseItemId3 = param.attendant2ReleaseItemId3;
                this.attendant2ReleaseItem3Quantity = param.attendant2ReleaseItem3Quantity;

                // The array gets its own copy, so later edits to the source row's elements do not
                // reach this row. A null source array is copied as null.
                this.expeditionAdvIds = param.expeditionAdvIds == null ? null : new int[param.expeditionAdvIds.Length];
                // Runs only when the source array is non-null, because of the ?. operator. The
                // destination was just sized to the same length, so CopyTo fills it exactly: a
                // source of {4, 7} gives a new int[2] that then holds {4, 7}.
                param.expeditionAdvIds?.CopyTo(this.expeditionAdvIds, 0);

                // The last four fields are copied directly, like the fields before the array.
                this.protectionType = param.protectionType;
                this.cv = param.cv;
                this.illust = param.illust;
                this.isEnabled = param.isEnabled;

            }
        }
    }
}
