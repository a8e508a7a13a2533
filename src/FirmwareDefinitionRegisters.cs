using System;

public partial class FirmwareDefinition
{
    //####################### Register <-> Item ###################################

    //
    // Decodes an item's value from its register. item_type 0 is a config item, 1 a data item.
    //
    private void UpdateItemFromRegister(int item_index, int item_type)
    {
        FirmwareItem item = (item_type == 0) ? ConfigItems[item_index] : DataItems[item_index];
        string data_type = item.GetDataType();
        uint contents;
        uint field;

        // a group heading holds no value
        if (item.GetParentIndex() == item_index)
            return;

        contents = GetItemRegister(item).Contents;
        field = (contents >> (int)item.GetStart()) & GetFieldMask(item);

        if (data_type == "float")
            item.SetFloatData(BitConverter.ToSingle(BitConverter.GetBytes(contents), 0));
        else if (data_type == "int32")
            item.SetIntData((int)contents);
        else if (data_type == "uint32")
            item.SetUIntData(contents);
        else if (data_type == "int16")
            item.SetIntData((short)field);
        else if (data_type == "uint16")
            item.SetUIntData(field);
        else if ((data_type == "binary") || (data_type == "en/dis"))
            item.SetBinaryData(field == 1);
        else if (data_type == "option")
            item.SetOptionSelection(field);

        // data items keep their plain name, which the Data Graph uses for its curves
        if (item_type == 0)
            item.SetTitle();
    }

    //
    // Writes a config item's value into its field, leaving the register's other bits as they were.
    //
    private void UpdateRegisterFromItem(int item_index, int recursive)
    {
        FirmwareItem item = ConfigItems[item_index];
        string data_type = item.GetDataType();
        FirmwareRegister register;
        uint mask;
        uint field;

        // a group heading holds no value
        if (item.GetParentIndex() == item_index)
            return;

        register = GetItemRegister(item);

        if (data_type == "float")
        {
            register.Contents = BitConverter.ToUInt32(BitConverter.GetBytes(item.GetFloatData()), 0);
            return;
        }
        else if (data_type == "int32")
        {
            register.Contents = (uint)item.GetIntData();
            return;
        }
        else if (data_type == "uint32")
        {
            register.Contents = item.GetUIntData();
            return;
        }
        else if (data_type == "int16")
        {
            field = (uint)item.GetIntData();
        }
        else if (data_type == "uint16")
        {
            field = item.GetUIntData();
        }
        else if ((data_type == "binary") || (data_type == "en/dis"))
        {
            field = item.GetBinaryData() ? 1u : 0u;
        }
        else if (data_type == "option")
        {
            field = item.GetOptionSelection();
        }
        else
        {
            return;
        }

        mask = GetFieldMask(item) << (int)item.GetStart();
        register.Contents = (register.Contents & ~mask) | ((field << (int)item.GetStart()) & mask);
    }

    // an item's register: a hidden item's lies among the hidden registers
    private FirmwareRegister GetItemRegister(FirmwareItem item)
    {
        FirmwareRegister outval = item.IsHidden() ? HiddenRegisters[item.GetAddress()] : Registers[item.GetAddress()];

        return outval;
    }

    // the mask of an item's GetBits() low bits
    private uint GetFieldMask(FirmwareItem item)
    {
        uint outval = (uint)((1UL << (int)item.GetBits()) - 1);

        return outval;
    }
}
