/*
 * Loads a firmware description from an XML file into fixed-size arrays of configuration items,
 * data items, registers, hidden registers and commands, and exposes them by index and count.
 * XML_parse checks for a single WELROTIA_FIRMWARE element and reads its attributes. It then hands
 * the document element to ExtractXMLRecursive, which allocates a new entry whenever it meets a
 * structural tag and then recurses into that tag. Elements that carry text go to SetData, which
 * writes the value into the most recently allocated entry, so document order alone decides where
 * each value lands. Items are also linked as TreeNode children of their group, and the getters,
 * lookups and register setters read what a parse has stored.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;

public partial class FirmwareDefinition
{
	/// <summary>
	/// Index of the most recent DataGroup; each DataItem copies it as its parent index and is
	/// attached as a child node of that group.
	/// </summary>
	private uint   DataParentIndex;
	/// <summary>
	/// Index of the most recent ConfigGroup or HiddenConfigGroup, used in the same way by
	/// ConfigItem entries.
	/// </summary>
	private uint   ConfigParentIndex;
	/// <summary>
	/// Address (0 to 255) of the Register element being parsed; SetData writes Name and Description
	/// text into Registers at this address.
	/// </summary>
	private int    CurrentRegisterAddress;
	/// <summary>
	/// Address of the HiddenRegister element being parsed, used in the same way for the
	/// HiddenRegisters array.
	/// </summary>
	private int    CurrentHiddenRegisterAddress;
	private string Description;
	private string Name;
	private string ID;
	/// <summary>
	/// Number of filled DataItems slots, groups and items together; the newest entry is always at
	/// DataItemCount - 1.
	/// </summary>
	private uint   DataItemCount;
	/// <summary>
	/// Number of filled ConfigItems slots, groups and items together; the newest entry is always at
	/// ConfigItemCount - 1.
	/// </summary>
	private uint   ConfigItemCount;
	/// <summary>
	/// Number of filled Commands slots; the constructor does not set it, so it starts at the
	/// default 0.
	/// </summary>
	private uint   CommandCount;
	/// <summary>
	/// Groups and their items share this array in document order, each group followed by the items
	/// parsed under it.
	/// </summary>
	private FirmwareItem[] DataItems;
	private FirmwareItem[] ConfigItems;
	/// <summary>
	/// Indexed directly by register address, not by a count, so slots for addresses that no
	/// Register element declared stay null.
	/// </summary>
	private FirmwareRegister[] Registers;
	private FirmwareRegister[] HiddenRegisters;
	private FirmwareCommand[] Commands;

    public FirmwareDefinition()
    {
        // These capacities match the limits in ExtractXMLRecursive. Each count is checked after it
        // is incremented, so at most 499 data entries, 999 config entries and 499 commands can be
        // stored before the parse throws.
        DataItems     = new FirmwareItem[500];
        ConfigItems   = new FirmwareItem[1000];
        Registers     = new FirmwareRegister[256];
        HiddenRegisters = new FirmwareRegister[256];
        Commands      = new FirmwareCommand[500];
        ConfigItemCount = 0;
        DataItemCount = 0;
        CurrentRegisterAddress = 0;
        CurrentHiddenRegisterAddress = 0;
    }
	//######################### parse function ################################
	// This is the core function of this class.
	//##########################################################################
		public int XML_parse(string xml_file)
		{
			// Returns 1 when the file has exactly one WELROTIA_FIRMWARE element and was walked,
			// and 0 when that element is missing or repeated. Load failures, missing attributes
			// and bad values surface as exceptions. Counts are not reset here, so a second call on
			// the same instance appends after the first file's entries.
			int outval;
         XmlDocument doc = null;
         XmlNodeList nodes_firmware = null;
         XmlNode current_node = null;

			// load XML file
			doc = new XmlDocument();
			// With a null resolver the document does not fetch external resources, such as DTDs or
			// entities, that the file refers to.
			doc.XmlResolver = null;

			try
			{
				// Throws for an unreadable path or malformed XML; the catch below passes the
				// exception on to the caller.
				doc.Load(xml_file);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			nodes_firmware = doc.GetElementsByTagName("WELROTIA_FIRMWARE");
			// Zero or several root tags both count as an unrecognized file and give 0 without
			// touching any arrays.
			if(nodes_firmware.Count != 1)
			{
				// Didn't find the correct tag
				outval = 0;
			}
			else
			{
				// Found the correct tag
				//
				// extract main characteristics
				//

				try
				{
					// GetNamedItem returns null for an absent attribute, so a missing description,
					// name or id ends in a NullReferenceException rather than an empty string.
					this.Description = nodes_firmware.Item(0).Attributes.GetNamedItem("description").Value;
					this.Name = nodes_firmware.Item(0).Attributes.GetNamedItem("name").Value;
					this.ID = nodes_firmware.Item(0).Attributes.GetNamedItem("id").Value;
				}
				catch(Exception ex)
				{
					throw ex;
				}

				// Recurse through all the firmware tags nodes
				//
				current_node = doc.DocumentElement;
				// Starts at the document element, whose parent is the document node itself; this
				// recursion fills every array and count.
				ExtractXMLRecursive(current_node);

				outval = 1;
			}

			return outval;

		}

	
	//
	// Returns the description string, if it exists
	//
		public string GetDescription()
		{
			string outval = Description;

            return outval;
		}

	//
	// Returns the Name string, if it exists
	//
		public string GetName()
		{
			string outval = Name;

            return outval;
		}

	//
	// Returns the ID string, if it exists
	//
		public string GetID()
		{
			string outval = ID;

            return outval;
		}

	//
	// Returns the data item count 
	// A data value is a value returned by the sensor. Ex: Gyro Value
	//
		public uint GetDataItemCount()
		{
			uint outval = DataItemCount;

            return outval;
		}

	//
	// Returns the ConfigItem count
	//
		public uint GetConfigItemCount()
		{
			uint outval = ConfigItemCount;

            return outval;
		}

	//
	// Returns the ConfigItem at the specified index
	//
		public FirmwareItem GetConfigItem(int index)
		{
			// Valid indexes are 0 to GetConfigItemCount() - 1. Higher indexes within the 1000
			// slots return null, and indexes beyond them throw IndexOutOfRangeException.
			FirmwareItem outval = ConfigItems[index];
            return outval;
		}

	//
	// Returns the DataItem at the specified index
	//
		public FirmwareItem GetDataItem(int index)
		{
			// Valid indexes are 0 to GetDataItemCount() - 1; unfilled slots up to 499 return null.
			FirmwareItem outval = DataItems[index];
			return outval;
		}

	//
	// Returns the FirmwareCommand at the specified index
	//
		public FirmwareCommand GetCommand(int index)
		{
			// Valid indexes are 0 to GetCommandCount() - 1; unfilled slots up to 499 return null.
			FirmwareCommand outval = Commands[index];
			return outval;
		}

	//
	// Returns the total number of commands
	//
		public uint GetCommandCount()
		{
			uint outval = CommandCount;
			return outval;
		}

	//
	// Returns the array of ConfigItems
	//
		public FirmwareItem[] GetConfigItems()
		{
			// Returns the backing array itself, not a copy. It has all 1000 slots, only the first
			// GetConfigItemCount() are filled, and changes made through it affect this definition.
			FirmwareItem[] outval = ConfigItems;
            return outval;
		}

	//
	// Returns the array of DataItems
	//
		public FirmwareItem[] GetDataItems()
		{
			// Returns the shared 500-slot array; only the first GetDataItemCount() entries are
			// filled.
			FirmwareItem[] outval = DataItems;
            return outval;
		}

	//
	// Returns the Array of FirmwareCommands
	//
		public FirmwareCommand[]GetCommands()
		{
			// Returns the shared 500-slot array; only the first GetCommandCount() entries are
			// filled.
			FirmwareCommand[] outval = Commands;
            return outval;
		}

   public string GetCommandName(uint address)
   {
      // Linear search over the parsed commands; the first command with a matching address wins,
      // and an empty string means no command has that address.
      string outval;
      uint index = 0;
      while(index < this.CommandCount)
      {
         if(this.Commands[index].Address == address)
         {
             outval = this.Commands[index].Name;            
             return outval;
         }
         index++;
      }

      outval = "";

      return outval;
   }

   public uint GetCommandAddress(string text)
   {
       // Looks up an exact, case-sensitive name. It returns 0 when nothing matches, which looks
       // the same as a command whose address is 0.
       uint outval;
       uint index = 0;
       while (index < this.CommandCount)
       {
           if (this.Commands[index].Name == text)
           {
               outval = this.Commands[index].Address;
               return outval;
           }
           index++;
       }

	   outval = 0;

       return outval;
   }


    public void UpdateRegistersFromItems()
    {
        // Walks every parsed config entry in array order, groups included, and passes each index
        // to UpdateRegisterFromItem; data entries are not written back here.
        uint index = 0;

        while (index < ConfigItemCount)
        {
            UpdateRegisterFromItem((int)index, 0 /* non-recursive update */);
            index++;
        }
    }

    public void UpdateItemsFromRegisters(int update_type)
    {
        uint index;

        // update_type 0 refreshes config entries, 1 refreshes data entries and 2 refreshes both;
        // any other value does nothing.
        if ((update_type == 0) || (update_type == 2))
        {
            index = 0;
            while (index < ConfigItemCount)
            {
                UpdateItemFromRegister((int)index, 0 /* config item */);
                index++;
            }
        }

        if ((update_type == 1) || (update_type == 2))
        {
            index = 0;
            while (index < DataItemCount)
            {
                UpdateItemFromRegister((int)index, 1 /* data item */);
                index++;
            }
        }

    }

    public void SetRegisterContents(byte address, uint data)
    {
        // A byte address always falls inside the 256-slot array. A slot that no Register element
        // declared is null, though, and this assignment then throws NullReferenceException.
        Registers[address].Contents = data;
    }

    public void SetHiddenRegisterContents(byte address, uint data)
    {
        // Same rule for hidden registers: the address must have been declared by a HiddenRegister
        // element.
        HiddenRegisters[address].Contents = data;
    }

    public void MarkRegisterAsUserModified(byte address, bool modified)
    {
        // The register must have been declared in the XML, as for SetRegisterContents.
        Registers[address].UserModified = modified;
        return;
    }

    public void MarkHiddenRegisterAsUserModified(byte address, bool modified)
    {
        HiddenRegisters[address].UserModified = modified;
        return;
    }

    public FirmwareRegister GetRegister(int index)
    {
        // Returns null for an address not declared in the XML; an index outside 0 to 255 throws
        // IndexOutOfRangeException.
        FirmwareRegister outval = Registers[index];

        return outval;
    }

    // the following function gets the contents of a hidden register based on an index
    public FirmwareRegister GetHiddenRegister(int index)
    {
        // Returns null for a hidden address not declared in the XML; an index outside 0 to 255
        // throws.
        FirmwareRegister outval = HiddenRegisters[index];

        return outval;
    }


    //####################### Private Methods ###################################

    //
    // Finally the main function of this class, a recursive function that extracts XML
    // from a series of nested XML Nodes.
    //

    private void ExtractXMLRecursive(XmlNode current_node)
    {
        // Each call handles one node. An element whose first child is text is stored through
        // SetData, keyed by its parent's name and its own name. Any other element has each child
        // classified, and a structural child gets a new entry before the recursion into it, which
        // is what lets SetData and nested tags find that entry at Count - 1.
        string parent_name = null;
        string current_name = null;
        XmlNode cn_child = null;

        // Comment nodes add nothing and are not descended into.
        if (current_node.Name == "#comment")
        {
            // comment found, disregard
        }
        else
        {

            parent_name = current_node.ParentNode.Name;
            current_name = current_node.Name;

            cn_child = current_node.FirstChild;
            // An element counts as a leaf when its first child is text. For example,
            // <ConfigItem><Address>12</Address></ConfigItem> reaches SetData as ("ConfigItem",
            // "Address", "12").
            if ((cn_child != null) && (cn_child.Name == "#text"))
            {
                SetData(parent_name, current_name, current_node.FirstChild.Value);
            }
            else
            {
                // Every child is recursed into at the end of the loop, including children with
                // unrecognized names, so their text is still checked by SetData.
                foreach (XmlNode cn in current_node)
                {
                    // data structure found
                    if (cn.Name == "ConfigGroup")
                    {
                        // A group takes the next slot and is its own parent: ParentIndex equals
                        // its index, and FirmwareItem.SetTitle uses this to tell groups from
                        // items. Its Name is the index as text, e.g. "0" for the first group.
                        ConfigItems[ConfigItemCount] = new FirmwareItem();

                        ConfigParentIndex = ConfigItemCount;
                        ConfigItems[ConfigItemCount].SetParentIndex(ConfigParentIndex);
                        ConfigItems[ConfigItemCount].SetIsHidden(false);
                        ConfigItems[ConfigItemCount].Name = Convert.ToString(ConfigItemCount);

                        ConfigItemCount += 1;
                        // The check runs after the increment, so filling the last array slot
                        // already throws.
                        if (ConfigItemCount >= 1000)
                        {
                            throw new Exception("Number of configuration groups exceeded the maximum allowed.");
                        }

                    }

                    // Set up like ConfigGroup, but the group is flagged hidden and drawn in dark
                    // slate gray.
                    if (cn.Name == "HiddenConfigGroup")
                    {
                        ConfigItems[ConfigItemCount] = new FirmwareItem();
                        ConfigParentIndex = ConfigItemCount;
                        ConfigItems[ConfigItemCount].SetParentIndex(ConfigParentIndex);
                        ConfigItems[ConfigItemCount].SetIsHidden(true);
                        ConfigItems[ConfigItemCount].ForeColor = Color.DarkSlateGray;
                        ConfigItems[ConfigItemCount].Name = Convert.ToString(ConfigItemCount);

                        ConfigItemCount += 1;
                        if (ConfigItemCount >= 1000)
                        {
                            throw new Exception("Number of configuration groups exceeded the maximum allowed.");
                        }

                    }
                    // data structure found
                    else if (cn.Name == "DataGroup")
                    {
                        // Data groups share the DataItems array with their items and are likewise
                        // their own parent.
                        DataItems[DataItemCount] = new FirmwareItem();
                        DataParentIndex = DataItemCount;
                        DataItems[DataItemCount].SetParentIndex(DataParentIndex);
                        DataItems[DataItemCount].Name = Convert.ToString(DataItemCount);

                        DataItemCount += 1;
                        if (DataItemCount >= 500)
                        {
                            throw new Exception("Number of data groups exceeded the maximum allowed.");
                        }

                    }
                    // register found
                    else if (cn.Name == "Register")
                    {
                        // The address attribute must be a decimal integer; int.Parse throws for
                        // anything else, and values outside 0 to 255 are rejected before the array
                        // is indexed.
                        string reg_address = cn.Attributes.GetNamedItem("address").Value;
                        int number = int.Parse(reg_address, System.Globalization.CultureInfo.InvariantCulture);

                        if ((number < 0) || (number >= 256))
                            throw new Exception("Invalid register address specified in XML file.");

                        CurrentRegisterAddress = number;
                        // A repeated address replaces the earlier register, and the Name and
                        // Description text that follows goes to this address.
                        Registers[CurrentRegisterAddress] = new FirmwareRegister();
                    }
                    // hidden register found
                    else if (cn.Name == "HiddenRegister")
                    {
                        // Same parsing and range rules as Register, applied to the HiddenRegisters
                        // array.
                        string reg_address = cn.Attributes.GetNamedItem("address").Value;

                        int number = int.Parse(reg_address, System.Globalization.CultureInfo.InvariantCulture);

                        if ((number < 0) || (number >= 256))
                            throw new Exception("Invalid hidden register address specified in XML file.");

                        CurrentHiddenRegisterAddress = number;
                        HiddenRegisters[CurrentHiddenRegisterAddress] = new FirmwareRegister();
                    }
                    // command found
                    else if (cn.Name == "Command")
                    {
                        // A new command takes the next slot; SetData fills its Name, Description
                        // and Address from the child elements.
                        Commands[CommandCount] = new FirmwareCommand();
                        CommandCount += 1;

                        if (CommandCount >= 500)
                        {
                            throw new Exception("Number of commands exceeded the maximum allowed.");
                        }

                    }
                    // data structure found
                    else if (cn.Name == "DataItem")
                    {
                        // Only a direct DataGroup parent is accepted; the item is attached under
                        // the group recorded in DataParentIndex.
                        if (current_node.Name != "DataGroup")
                        {
                            throw new Exception("Error: <DataItem> tag parent must be <DataGroup>");
                        }

                        DataItems[DataItemCount] = new FirmwareItem();
                        DataItems[DataItemCount].SetParentIndex(DataParentIndex);
                        DataItems[DataItemCount].SetValueAlign("right");
                        DataItems[DataItemCount].Name = Convert.ToString(DataItemCount);
                        // Besides sitting in the flat array, each item becomes a child TreeNode of
                        // its group, so a group added to a TreeView shows its items beneath it.
                        DataItems[DataParentIndex].Nodes.Add(DataItems[DataItemCount]);

                        DataItemCount += 1;
                        if (DataItemCount >= 500)
                        {
                            throw new Exception("Number of data items exceeded the maximum allowed.");
                        }
                    }
                    // data structure found
                    else if (cn.Name == "ConfigItem")
                    {
                        // Config items take their hidden flag and colour from their group's tag
                        // and are attached under the group at ConfigParentIndex.
                        if ((current_node.Name != "ConfigGroup") && (current_node.Name != "HiddenConfigGroup"))
                        {
                            throw new Exception("Error: <ConfigItem> tag parent must be <ConfigGroup> or <HiddenConfigGroup>");
                        }

                        ConfigItems[ConfigItemCount] = new FirmwareItem();
                        ConfigItems[ConfigItemCount].SetParentIndex(ConfigParentIndex);
                        ConfigItems[ConfigItemCount].SetValueAlign("left");
                        if (current_node.Name == "HiddenConfigGroup")
                        {
                            ConfigItems[ConfigItemCount].SetIsHidden(true);
                            ConfigItems[ConfigItemCount].ForeColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            ConfigItems[ConfigItemCount].SetIsHidden(false);
                        }
                        ConfigItems[ConfigItemCount].Name = Convert.ToString(ConfigItemCount);
                        ConfigItems[ConfigParentIndex].Nodes.Add(ConfigItems[ConfigItemCount]);

                        ConfigItemCount += 1;
                        if (ConfigItemCount >= 1000)
                        {
                            throw new Exception("Number of configuration items exceeded the maximum allowed.");
                        }
                    }
                    // data structure found
                    else if (cn.Name == "Option")
                    {
                        // An option belongs to the config item just allocated, which is always the
                        // last config slot while that item's children are walked.
                        if (current_node.Name != "ConfigItem")
                        {
                            throw new Exception("Error: <Option> tag parent must be <ConfigItem>");
                        }

                        // add an option
                        ConfigItems[ConfigItemCount-1].AddOption();
                    }

                    // Recursing after the allocation lets the child's own children and text attach
                    // to the entry just created.
                    ExtractXMLRecursive(cn);
                }
            }
        }

    }



    //
    // This function is part of the XML parsing process. It determines where the data
    // found should be stored.
    //
    //
    private void SetData(string parent_name, string current_name, string value)
    {
        // Routes one text value by its parent tag. Data and config parents select the newest item
        // and fall through to the field checks at the bottom, while Register, HiddenRegister,
        // Option and Command parents are handled in place and return. Any other parent throws, so
        // every element that carries text must sit directly inside one of these tags.
        FirmwareItem firmware_item = null;
        FirmwareCommand firmware_cmd = null;
        FirmwareOption option = null;

        if ((parent_name == "DataItem") || (parent_name == "DataGroup"))
        {
            // Text always lands on the newest slot, so a group's own fields apply to the group
            // only when they come before its first item.
            firmware_item = DataItems[DataItemCount - 1];
        }
        else if ((parent_name == "ConfigItem") || (parent_name == "ConfigGroup") || (parent_name == "HiddenConfigGroup"))
        {
            firmware_item = ConfigItems[ConfigItemCount - 1];
        }
        else if (parent_name == "Register")
        {
            // Tags other than Name and Description inside a register are ignored without error.
            if (current_name == "Name")
            {
                Registers[CurrentRegisterAddress].Name = value;
            }
            else if (current_name == "Description")
            {
                Registers[CurrentRegisterAddress].Description = value;
            }
            return;
        }
        else if (parent_name == "HiddenRegister")
        {
            if (current_name == "Name")
            {
                HiddenRegisters[CurrentHiddenRegisterAddress].Name = value;
            }
            else if (current_name == "Description")
            {
                HiddenRegisters[CurrentHiddenRegisterAddress].Description = value;
            }
            return;
        }
        else if (parent_name == "Option")
        {
            // The option being filled is the last one added to the last config item. AddOption ran
            // before this element was walked, so the option count is at least 1 here.
            firmware_item = ConfigItems[ConfigItemCount - 1];

            var opt_cnt = firmware_item.GetOptionCount() - 1;
            option = firmware_item.GetFirmwareOption(opt_cnt);
            
            if (current_name == "Name")
            {
                option.Name = value;
            }
            else if (current_name == "Value")
            {
                try
                {
                   // Values must be unsigned decimal. A negative or non-numeric value is reported
                   // with the option's name, which is empty if Name has not appeared yet.
                   option.Value = uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch(Exception)
                {
                   throw (new Exception("Value '" + value + "' for option with name '" + option.Name + "' is invalid."));
                }
            }
            else if (current_name == "Description")
            {
                option.Description = value;
            }
            return;
        }
        else if (parent_name == "Command")
        {
            // The newest command receives the text; unknown tags inside a command are ignored.
            firmware_cmd = Commands[CommandCount - 1];
            if (current_name == "Name")
            {
                firmware_cmd.Name = value;
            }
            else if (current_name == "Description")
            {
                firmware_cmd.Description = value;
            }
            else if (current_name == "Address")
            {
                try
                {
                   // If Address comes before Name in the XML, the error message below shows an
                   // empty name.
                   firmware_cmd.Address = uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch(Exception)
                {
                   throw (new Exception("Address '" + value + "' for command with name '" + firmware_cmd.Name + "' is invalid."));
                }
            }
            return;
        }
        else
        {
         throw (new Exception("Unrecognized text item found in XML file: " + parent_name));
        }

        // These fields are shared by data and config entries. Name sets both the visible TreeNode
        // text and the base text that SetTitle builds on, while the node's Name property keeps the
        // index string.
        if (current_name == "Name")
        {
            firmware_item.Text = value;
            firmware_item.SetBaseText(value);
        }
        else if (current_name == "Description")
        {
            // The description also becomes the node's tooltip.
            firmware_item.SetDescription(value);
            firmware_item.ToolTipText = value;
        }
        else if (current_name == "Address")
        {
            try
            {
                // Address, Bits and Start must be unsigned decimal integers; a parse failure is
                // rethrown with the item's index name in the message.
                firmware_item.SetAddress(uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch(Exception)
            {
                throw (new Exception("Invalid address '" + value + "' found while parsing item with name '" + firmware_item.Name + "'."));
            }
        }
        else if (current_name == "Bits")
        {
            try
            {
                firmware_item.SetBits(uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch(Exception)
            {
                throw (new Exception("Invalid bit count '" + value + "' found while parsing item with name '" + firmware_item.Name + "'."));
            }
        }
        else if (current_name == "Start")
        {
            try
            {
                firmware_item.SetStart(uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch(Exception)
            {
                throw (new Exception("Invalid start bit '" + value + "' found while parsing item with name '" + firmware_item.Name + "'."));
            }
        }
        else if (current_name == "DataType")
        {
            // Stored as given; FirmwareItem.GetStringData recognizes float, binary, en/dis, int16,
            // int32, uint16, uint32 and option.
            firmware_item.SetDataType(value);
        }
        else if (current_name == "Min")
        {
            try
            {
                // Min, Max and ScaleFactor are parsed with the invariant culture, so the decimal
                // separator is '.' whatever the machine's locale.
                firmware_item.SetMin(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch(Exception)
            {
                throw (new Exception("Invalid min value '" + value + "' found while parsing item with name '" + firmware_item.Name + "'."));
            }
        }
        else if (current_name == "Max")
        {
            try
            {
                firmware_item.SetMax(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch(Exception)
            {
                throw (new Exception("Invalid max value '" + value + "' found while parsing item with name '" + firmware_item.Name + "'."));
            }
        }
        else if (current_name == "ScaleFactor")
        {
            try
            {
                firmware_item.SetScaleFactor(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch(Exception)
            {
                throw (new Exception("Invalid scale factor '" + value + "' found while parsing item with name '" + firmware_item.Name + "'."));
            }
        }
        else
        {
            // Any other tag under a data or config parent stops the parse.
            throw (new Exception("Error: Unknown tag type detected in XML file."));
        }

  }

}
