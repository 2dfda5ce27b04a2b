/*
 * Pickup cells extend PickableCell with a fixed amount: potions carry potionPower and armor
 * carries armorValue, each set to 10 by every constructor through its Init method. On pickup each
 * runs the base pickup, then prints a message with its amount.
 */
namespace LAEngine
{
    public class PotionPickup : PickableCell
    {
        public PotionPickup(int x, int y) : base(x, y, "img/potion.png") 
        { 
            InitPotionPower();
        }

        protected internal PotionPickup()
        {
            InitPotionPower();
        }

        public void InitPotionPower()
        {
            potionPower = 10;
        }

        /// <summary>
        /// The base pickup runs first, then the console line reports potionPower, for example 10
        /// right after construction.
        /// </summary>
        internal override void Pickup()
        {
            base.Pickup();
            PABCSystem.PABCSystem.Writeln("Игрок восстановил ", potionPower, " маны!");
        }

        internal int potionPower;
    }
    // Броня
    public class ArmorPickup : PickableCell
    {
        public ArmorPickup(int x, int y) : base(x, y, "img/armor.png")
        {
            InitArmorValue();
        }

        protected internal ArmorPickup()
        {
            InitArmorValue();
        }

        public void InitArmorValue()
        {
            armorValue = 10;
        }

        internal override void Pickup()
        {
            base.Pickup();
            PABCSystem.PABCSystem.Writeln("Игрок получил ", armorValue, " брони!");
        }

        internal int armorValue;
    }
}
