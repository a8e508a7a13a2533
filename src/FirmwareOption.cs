/// <summary>
/// Holds one selectable choice of a configuration item: a display name, a description and the
/// unsigned value it stands for, filled from Option elements during parsing. Name and Description
/// start empty and Value starts at 0.
/// </summary>
public class FirmwareOption
{
	private string _Name;
	private string _Description;
	private uint   _Value;

    public FirmwareOption()
    {
        _Name        = "";
        _Description = "";
        _Value       = 0;
    }

	public string Name
	{
		get
		{
			string outval = _Name;
            return outval;
		}

		set
		{
			 _Name = value;
		}
	}

	public string Description
	{
		get
		{
			string outval = _Description;
            return outval;
		}

		set
		{
			 _Description = value;
		}
	}

	public uint Value
	{
		get
		{
			uint outval = _Value;
            return outval;
		}

		set
		{
			 _Value = value;
		}
	}

}
