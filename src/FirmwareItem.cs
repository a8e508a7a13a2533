/*
 * Represents one configuration or data entry, or a group of them, as a TreeNode so it can be shown
 * directly in a tree. FirmwareDefinition fills in its register layout (address, bit count, start
 * bit, data type, limits, scale factor) and display fields while parsing, and attaches items as
 * child nodes of their group. The current value is held in one of several typed fields chosen by
 * the data type. GetStringData formats it, and SetTitle places it before or after the base text
 * according to the value alignment. Selectable options sit in a fixed array of 16 that AddOption
 * fills in order.
 */
using System;
using System.Windows.Forms;

public class FirmwareItem : TreeNode
{
	/// <summary>
	/// Name text without the value. SetTitle rebuilds the displayed Text from it on every call, so
	/// a value is never appended twice.
	/// </summary>
	private string BaseText;
	private string Description;
	private uint   Address;
	private uint   Bits;
	private uint   Start;
	private string DataType;
    /// <summary>
    /// "left" puts the value in parentheses before the text, and anything else puts it after;
    /// groups keep the empty default.
    /// </summary>
    private string ValueAlign;
    private float  Min;
    private float  Max;
    private float  ScaleFactor;
    /// <summary>
    /// GetStringData reads only the field that matches DataType; the other value fields keep
    /// whatever they last held.
    /// </summary>
    private float  FloatData;
    private bool   BinaryData;
    private uint   UIntData;
    private int    IntData;
    private string StringData;
    private bool _IsHiddenRegister;
    /// <summary>
    /// Index of the owning group in FirmwareDefinition's array; for a group it equals its own
    /// index.
    /// </summary>
    private uint   ParentIndex;
    /// <summary>
    /// Fixed capacity of 16; only the first OptionCount slots are filled.
    /// </summary>
    private FirmwareOption[] Options;
    private uint   OptionCount;
    /// <summary>
    /// The selected option, shown as a number by GetStringData when DataType is "option".
    /// </summary>
    private uint   OptionSelection;

    public FirmwareItem()
    {
        FloatData     = 0f;
        BinaryData    = false;
        UIntData      = 0;
        IntData       = 0;
        StringData    = "";
        ValueAlign    = "";
        OptionCount   = 0;
        _IsHiddenRegister  = false;
        // Address, Bits, Start, Min, Max, ScaleFactor and ParentIndex keep their default of 0, and
        // Description, DataType and BaseText stay null, until parsing sets them.
        Options       = new FirmwareOption[16];
    }

	//########## Description #####################
	public string GetDescription()
	{
		string outval = Description;

        return outval;
	}

	public void SetDescription(string Description)
	{
		this.Description = Description;
	}

	//########## Address #####################
	public uint GetAddress()
	{
		uint outval = Address;

        return outval;
	}

	public void SetAddress(uint Address)
	{
		this.Address = Address;
	}

	//########## Bits #####################

	public uint GetBits()
	{
		uint outval = Bits;

        return outval;
	}

	public void SetBits(uint Bits)
	{
		this.Bits = Bits;
	}


	//########## Start #####################

	public uint GetStart()
	{
		uint outval = Start;

        return outval;
	}

	public void SetStart(uint Start)
	{
		this.Start = Start;
	}

	//########## DataType #####################

	public string GetDataType()
	{
		string outval = DataType;

        return outval;
	}

	public void SetDataType(string DataType)
	{
		this.DataType = DataType;
	}
	//########## BaseText #####################

	public string GetBaseText()
	{
		string outval = BaseText;

        return outval;
	}

	public void SetBaseText(string BaseText)
	{
		this.BaseText = BaseText;
	}

	//########## ValueAlign #####################
	public string GetValueAlign()
	{
		string outval = ValueAlign;

        return outval;	}

	public void SetValueAlign(string ValueAlign)
	{
		this.ValueAlign = ValueAlign;
	}

    //########## Min #####################
    public float GetMin()
    {
        float outval = Min;

        return outval;
    }

    public void SetMin(float Min)
    {
        this.Min = Min;
    }
    //########## Max #####################
    public float GetMax()
    {
        float outval = Max;

        return outval;
    }

    public void SetMax(float Max)
    {
        this.Max = Max;
    }
    //########## ScaleFactor #####################
    public float GetScaleFactor()
    {
        float outval = ScaleFactor;

        return outval;
    }

    public void SetScaleFactor(float ScaleFactor)
    {
        this.ScaleFactor = ScaleFactor;
    }


    //########### ParentIndex ####################
    public uint GetParentIndex()
    {
        uint outval = ParentIndex;

        return outval;
    }

    public void SetParentIndex(uint ParentIndex)
    {
        this.ParentIndex = ParentIndex;
    }
    //########## BinaryData ####################
    public bool GetBinaryData()
    {
        bool outval = BinaryData;

        return outval;
    }

    public void SetBinaryData(bool BinaryData)
    {
        this.BinaryData = BinaryData;
    }
    //######### FloatData ####################
    public float GetFloatData()
    {
        float outval = FloatData;

        return outval;
    }

    public void SetFloatData(float FloatData)
    {
        this.FloatData = FloatData;
    }
    //######### IntData #####################
    public Int32 GetIntData()
    {
        Int32 outval = IntData;

        return outval;
    }

    public void SetIntData(Int32 IntData)
    {
        this.IntData = IntData;
    }
    //######### UIntData #####################
    public UInt32 GetUIntData()
    {
        UInt32 outval = UIntData;

        return outval;
    }

    public void SetUIntData(UInt32 UIntData)
    {
        this.UIntData = UIntData;
    }
    //######### Option Count ####################
    public uint GetOptionCount()
    {
        uint outval = OptionCount;

        return outval;
    }

    public void SetOptionCount(uint OptionCount)
    {
        this.OptionCount = OptionCount;
    }


    //##################### Option Selection ######################
    public uint GetOptionSelection()
    {
        uint outval = OptionSelection;

        return outval;
    }

    public void SetOptionSelection(uint OptionSelection)
    {
        this.OptionSelection = OptionSelection;
    }

    //#################### IsHidden ##########################
    public bool IsHidden()
    {
        bool outval = _IsHiddenRegister;

        return outval;
    }

    public void SetIsHidden(bool IsHidden)
    {
        _IsHiddenRegister = IsHidden;
    }

    //#################### GetOption ##########################
    public FirmwareOption GetFirmwareOption(uint index)
    {
       // Returns null for an index at or above OptionCount but below 16; higher indexes throw.
       FirmwareOption outval = Options[index];

       return outval;
    }

    public void AddOption()
    {
     // The capacity check comes before the write, so exactly 16 options fit and the 17th throws.
     if (OptionCount >= Options.Length)
        throw new Exception("Number of options exceeded the maximum allowed.");
     Options[OptionCount] = new FirmwareOption();
     OptionCount +=1;
    }


    //################### Duplicate ##############################
    public FirmwareItem Duplicate()
    {
       // Copies the TreeNode name, text, checked state and tooltip plus every field of this class
       // into a new item. Array.Copy copies option references, so both items share the same
       // FirmwareOption objects, and the copy starts with no child nodes.
       FirmwareItem outval = null;

       outval = new FirmwareItem();

       outval.Checked    = this.Checked;
       outval.Name       = this.Name;
       outval.Text       = this.Text;
       outval.ToolTipText= this.ToolTipText;

       outval.BaseText   = this.BaseText;
       outval.Description= this.Description;
       outval.Address    = this.Address;
       outval.Bits       = this.Bits;
       outval.Start      = this.Start;
       outval.DataType   = this.DataType;
       outval.ValueAlign = this.ValueAlign;
       outval.Min        = this.Min;
       outval.Max        = this.Max;
       outval.ScaleFactor= this.ScaleFactor;
       outval.FloatData  = this.FloatData;
       outval.BinaryData = this.BinaryData;
       outval.UIntData   = this.UIntData;
       outval.IntData    = this.IntData;
       outval.StringData = this.StringData;
       outval.ParentIndex= this.ParentIndex;
       outval._IsHiddenRegister = this._IsHiddenRegister;
       System.Array.Copy(this.Options, outval.Options, this.Options.Length);
       outval.OptionCount    = this.OptionCount;
       outval.OptionSelection= this.OptionSelection;
       return outval;

    }

    //
    // This function interprets the internal variables and creates the text displayed on the tree
    //
    public void SetTitle()
    {
        // Name holds the item's array index as text and must parse as an integer. For example, a
        // group at index 3 has Name "3" and ParentIndex 3 and shows only its base text. An item at
        // index 4 under it has ParentIndex 3, so with ValueAlign "right", BaseText "Rate" and
        // float data 2.5 it shows "Rate (2.5)".
        string tmp = null;

        // check to see if this is a group rather than an item
        if (int.Parse(this.Name) == this.ParentIndex)
        {
           tmp = this.GetBaseText();
        }
        else
        {
			  // Config items are parsed with "left" and show, for example, "(1) Enable"; data
			  // items use "right".
			  if (this.ValueAlign == "left")
			  {
					tmp = "(" + this.GetStringData() + ") " + this.GetBaseText();
			  }
			  else
			  {
					tmp = this.GetBaseText() + " (" + this.GetStringData() + ")";
			  }
        }

           // only update the text when it actually changes
           if (this.Text != tmp)
              this.Text = tmp;
    }

    //
    // this function formats the data so it can be displayed on the GUI
    // it takes in the data and returns a formatted string
    public string GetStringData()
    {
        string outval;

        // Numbers use the current culture's default formatting, so some locales show a float with
        // ',' as the decimal separator. Binary and en/dis give "1" or "0", option gives the
        // selection number rather than the option's name, and an unknown or unset DataType gives
        // an empty string.
        if (this.DataType == "float")
        {
            float tmp = this.GetFloatData();
            outval = tmp.ToString();
        }
        else if ((this.DataType == "binary") || (this.DataType == "en/dis"))
        {
            bool tmp = this.GetBinaryData();
            if (tmp == true)
                outval = "1";
            else
                outval = "0";
        }
        else if ((this.DataType == "int16") || (this.DataType == "int32"))
        {
            int tmp = this.GetIntData();
            outval = tmp.ToString();
        }
        else if ((this.DataType == "uint16") || (this.DataType == "uint32"))
        {
            uint tmp = this.GetUIntData();
            outval = tmp.ToString();
        }
        else if (this.DataType == "option")
        {
            uint tmp = this.GetOptionSelection();
            outval = tmp.ToString();
        }
        else
            outval = "";

        return outval;
    }
}
