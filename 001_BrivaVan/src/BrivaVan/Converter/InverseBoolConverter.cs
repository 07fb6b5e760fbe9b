namespace BrivaVan.Converter
{
    /// <summary>
    /// The theme's "InverseBoolConverter" key: the same negation as NegateBooleanConverter
    /// ("inverter").
    /// </summary>
    public class InverseBoolConverter : NegateBooleanConverter
    {
    }
}
