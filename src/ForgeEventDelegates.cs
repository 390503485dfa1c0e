/// <summary>
/// Callback type fitting any method or lambda that takes no arguments and returns nothing.
/// </summary>
public delegate void ForgeActionDelegate();
