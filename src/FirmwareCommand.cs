/// <summary>
/// Holds one command parsed from a Command element: its name, description and unsigned address,
/// which stay null or 0 until the XML supplies them.
/// </summary>
public class FirmwareCommand
{
   private string _name;
   private string _description;
   private uint   _address;

   public FirmwareCommand()
   {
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

	public uint Address
   {
		get
		{
			uint outval = _address; 
			return outval;
		}

		set
		{
			 _address = value; 
		}
   }

}
