/*
 * Attributes that store a condition for hiding a field in the inspector. A shared base holds an
 * info text and an invert flag. Subclasses name a bool field, an enum field and value, an object
 * field, or a number field with a check string. They hold data only and evaluate nothing.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public class ConditionHideAttributeBase : PropertyAttribute
{
    public string info;
    /// <summary>
    /// Passed as false by AdsNormalUI's ConditionHideBool uses.
    /// </summary>
    public bool invert;

    public ConditionHideAttributeBase(string info, bool invert)
    {
        this.info = info;
        this.invert = invert;
    }
}

// For bools
public class ConditionHideBoolAttribute : ConditionHideAttributeBase
{
    /// <summary>
    /// Name of the controlling bool field, as a string, for example "banner" on AdsNormalUI's
    /// bannerFreshDelta.
    /// </summary>
    public string boolConditionName;

    public ConditionHideBoolAttribute(string boolConditionName, bool invert = false, string info = null) : base(info, invert)
    {
        this.boolConditionName = boolConditionName;
    }
}

// For enums
public class ConditionHideEnumAttribute : ConditionHideAttributeBase
{
    public string enumConditionName;
    public string enumConditionValue;

    /// <summary>
    /// Both the enum field's name and the value to compare against are given as strings.
    /// </summary>
    public ConditionHideEnumAttribute(string enumConditionName, string enumConditionValue, bool invert = false, string info = null) : base(info, invert)
    {
        this.enumConditionName = enumConditionName;
        this.enumConditionValue = enumConditionValue;
    }
}

// For objects
public class ConditionHideObjectAttribute : ConditionHideAttributeBase
{
    public string objectConditionName;

    public ConditionHideObjectAttribute(string objectConditionName, bool invert = false, string info = null) : base(info, invert)
    {
        this.objectConditionName = objectConditionName;
    }
}

// For floats and ints
public class ConditionHide1ParaAttribute : ConditionHideAttributeBase
{
    public string para1;
    public string check;

    /// <summary>
    /// The Float_Int_Para1 argument is stored as para1, and check holds the comparison as a string.
    /// </summary>
    public ConditionHide1ParaAttribute(string Float_Int_Para1, string check, bool invert = false, string info = null) : base(info, invert)
    {
        this.para1 = Float_Int_Para1;
        this.check = check;
    }
}
