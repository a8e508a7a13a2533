/// <summary>
/// Holds one register slot: its current 32-bit contents, the name and description read from a
/// Register or HiddenRegister element, and two flags for whether the user or the sensor changed it.
/// Contents starts at 0 and both flags at false, while name and description stay null until the XML
/// supplies them.
/// </summary>
public class FirmwareRegister
{
   private uint _contents;
   private string _name;
   private string _description;
   private bool _user_modified;
   private bool _sensor_modified;

   public FirmwareRegister()
   {
      _contents = 0;
      _user_modified = false;
   }

   public uint Contents 
	{ 
		get
		{
			uint outval = _contents; 
			return outval;
		}

		set
		{
			 _contents = value; 
		}
	}

   public string Name
   {
		get
		{
			string outval = _name; 
			return outval;
		}

		set
		{
			 _name = value; 
		}
   }

   public string Description
   {
		get
		{
			string outval = _description; 
			return outval;
		}

		set
		{
			 _description = value; 
		}
   }

   public bool UserModified
   {
		get
		{
			bool outval = _user_modified; 
			return outval;
		}

		set
		{
			 _user_modified = value; 
		}
   }

   public bool SensorModified
   {
		get
		{
			bool outval = _sensor_modified; 
			return outval;
		}

		set
		{
			 _sensor_modified = value; 
		}
   }
}
