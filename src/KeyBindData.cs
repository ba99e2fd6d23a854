using System;

public class KeyBindData
{
    public readonly KeyBind Bind;
    public readonly string Name;
    public readonly string Description;

    /// <summary>
    /// Sized for every KeyBind value, from None up to Length - 1. Initialize must run before
    /// GetDataForBind, which indexes with no bounds check.
    /// </summary>
    private static readonly KeyBindData[] internalArray = new KeyBindData[(int)KeyBind.Length]; //don't store extra stuff in here
    public KeyBindData(KeyBind Bind)
    {
        this.Bind = Bind;
        if (Bind == KeyBind.None)
        {
            this.Name = "";
            this.Description = "";
        }
        else
        {
            string bindName = Bind.ToString();
            // The text from "_UKB" onward is cut off, so several binds can share one localization
            // key.
            int index = bindName.IndexOf("_UKB");
            string bindNoUnique = (index < 0) ? bindName : bindName.Substring(0, index);

            // Binds whose names start with "Unused" keep Name and Description null, not empty.
            if (!Bind.ToString().StartsWith("Unused"))
            {
                this.Name = Language.Current.GetValueOnce("KeyBind_Name_" + bindNoUnique);
                this.Description = Language.Current.GetValueOnce("KeyBind_Description_" + bindNoUnique);
            }
        }
    }
    public static void Initialize()
    {
        for (KeyBind i = KeyBind.None; i < KeyBind.Length; i++)
            internalArray[(int)i] = new KeyBindData(i);
    }
    public static KeyBindData GetDataForBind(KeyBind Bind)
    {
        return internalArray[(int)Bind];
    }
}
