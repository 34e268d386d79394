using System.Collections.Generic;

namespace Money
{
    /// <summary>
    /// The player's coins (money) and other currencies such as "Gems". Add, Remove and Set change
    /// only the amounts in memory; SaveMoney and SaveCustomMoney write them to the prefs (coins
    /// under "Money", a currency under its own name), and Awake reads them back.
    /// </summary>
    public static class MoneyManager
    {
        public static int money;

        // Filled from the prefs on first use of each currency.
        private static Dictionary<string, int> customMoney = new Dictionary<string, int>();

        public static void Awake()
        {
            money = PlayerPrefs.GetInt("Money");
            customMoney.Clear();
        }

        public static bool HasMoney(int amount)
        {
            return money >= amount;
        }

        public static void AddMoney(int amount)
        {
            money += amount;
        }

        public static void RemoveMoney(int amount)
        {
            money -= amount;
        }

        public static void SetMoney(int amount)
        {
            money = amount;
        }

        public static void SaveMoney()
        {
            PlayerPrefs.SetInt("Money", money);
        }

        public static bool HasCustomMoney(string name, int amount)
        {
            return GetCustomMoney(name) >= amount;
        }

        public static void AddCustomMoney(string name, int amount)
        {
            customMoney[name] = GetCustomMoney(name) + amount;
        }

        public static void RemoveCustomMoney(string name, int amount)
        {
            customMoney[name] = GetCustomMoney(name) - amount;
        }

        public static void SetCustomMoney(string name, int amount)
        {
            customMoney[name] = amount;
        }

        public static int GetCustomMoney(string name)
        {
            if (!customMoney.ContainsKey(name))
            {
                customMoney[name] = PlayerPrefs.GetInt(name);
            }
            return customMoney[name];
        }

        public static void SaveCustomMoney(string name)
        {
            PlayerPrefs.SetInt(name, GetCustomMoney(name));
        }
    }
}
