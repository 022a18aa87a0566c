using UnityEngine;

/// <summary>
/// Inspector attribute that marks an enum field as a multi-select bit mask; every constructor that
/// leaves showTooltip unset sets it to true.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
    public int numBtnsPerRow;
    public bool showTooltip;

    public EnumFlagsAttribute()
    {
        // -1 marks that no buttons-per-row count was supplied.
        numBtnsPerRow = -1;
        showTooltip = true;
    }

    /// <summary>
    /// Custom Inspector Attribute for use with Enums (is like a bit mask/multi-select)
    /// Toggle more than 1 Enum (which is internally a byte, int or long bit mask)
    /// </summary>
    /// <param name="numBtnsPerRow">Number of buttons to display per row until a linebreak is made</param>    
    public EnumFlagsAttribute(int numBtnsPerRow)
    {
        this.numBtnsPerRow = numBtnsPerRow;
        showTooltip = true;
    }

    /// <summary>
    /// Custom Inspector Attribute for use with Enums (is like a bit mask/multi-select)
    /// Toggle more than 1 Enum (which is internally a byte, int or long bit mask)
    /// </summary>
    /// <param name="numBtnsPerRow">Number of buttons to display per row until a linebreak is made</param>    
    /// <param name="showTooltip">Whether tooltips are shown</param>
    public EnumFlagsAttribute(int numBtnsPerRow, bool showTooltip)
    {
        this.numBtnsPerRow = numBtnsPerRow;
        this.showTooltip = showTooltip;
    }
}
