/*
 * Parses the example definition and small hand-written ones, then checks the parsed tree, parse
 * errors, count limits, and the bit-field decoding and encoding done by UpdateItemFromRegister and
 * UpdateRegisterFromItem. LoadExample and FloatBits are shared with the other test classes.
 */
using System;
using System.IO;
using Xunit;

public class FirmwareDefinitionTests
{
    /// <summary>
    /// The path climbs four folders from the test binaries, so it depends on how deep the build
    /// output sits.
    /// </summary>
    public static string ExamplePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../definitions/example.xml");

    public static FirmwareDefinition LoadExample()
    {
        FirmwareDefinition firmware = new FirmwareDefinition();
        Assert.Equal(1, firmware.XML_parse(ExamplePath));
        return firmware;
    }

    public static uint FloatBits(float value)
    {
        // Reinterprets the float's bytes as a uint, the same conversion used for float items, so
        // register contents compare bit for bit.
        return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
    }

    [Fact]
    public void ParsesGroupsItemsRegistersOptionsAndCommands()
    {
        FirmwareDefinition firmware = LoadExample();

        Assert.Equal("Example", firmware.GetName());
        Assert.Equal("1", firmware.GetID());
        Assert.Equal(7u, firmware.GetConfigItemCount());
        Assert.Equal(5u, firmware.GetDataItemCount());

        FirmwareItem group = firmware.GetConfigItem(0);
        // A group is its own parent, which is how UpdateItemFromRegister recognises a heading and
        // skips it.
        Assert.Equal(0u, group.GetParentIndex());
        Assert.Equal(4, group.Nodes.Count);
        Assert.False(group.IsHidden());
        Assert.True(firmware.GetConfigItem(5).IsHidden());
        Assert.True(firmware.GetConfigItem(6).IsHidden());
        // Item 5 is a hidden group whose child, item 6, is read from hidden register 0.
        Assert.Equal(5u, firmware.GetConfigItem(6).GetParentIndex());

        FirmwareItem rate = firmware.GetConfigItem(3);
        Assert.Equal("Sample rate", rate.GetBaseText());
        Assert.Equal(0u, rate.GetParentIndex());
        Assert.Equal(1u, rate.GetAddress());
        Assert.Equal(16u, rate.GetBits());
        Assert.Equal("uint16", rate.GetDataType());
        Assert.Equal(1000f, rate.GetMax());

        FirmwareItem filter = firmware.GetConfigItem(2);
        Assert.Equal(2u, filter.GetOptionCount());
        Assert.Equal("Average", filter.GetFirmwareOption(1).Name);
        Assert.Equal(1u, filter.GetFirmwareOption(1).Value);

        Assert.Equal("Accel X", firmware.GetDataItem(1).Text);
        Assert.Equal(0.001f, firmware.GetDataItem(1).GetScaleFactor());
        Assert.Equal("ACCEL_XY", firmware.GetRegister(16).Name);
        Assert.Equal("GAIN", firmware.GetHiddenRegister(0).Name);

        Assert.Equal(1u, firmware.GetCommandCount());
        Assert.Equal("Reset", firmware.GetCommandName(170));
        Assert.Equal(170u, firmware.GetCommandAddress("Reset"));
        // An unknown address gives an empty name, and an unknown name gives address 0.
        Assert.Equal("", firmware.GetCommandName(1));
        Assert.Equal(0u, firmware.GetCommandAddress("Halt"));
    }

    [Fact]
    public void RootOtherThanFirmwareReturnsZero()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "<OTHER name='a' description='b' id='1'/>");

        // A wrong root element returns 0 instead of throwing.
        Assert.Equal(0, new FirmwareDefinition().XML_parse(path));
    }

    static string WriteDefinition(string body)
    {
        string path = Path.GetTempFileName();
        // The root needs name, description and id attributes, so each body is wrapped in a
        // complete root.
        File.WriteAllText(path, "<WELROTIA_FIRMWARE name='a' description='b' id='1'>" + body + "</WELROTIA_FIRMWARE>");
        return path;
    }

    /// <summary>
    /// Each case pairs a body with a fragment of its exception message: an address of 256, a
    /// ConfigItem outside any group, a non-numeric bit count, and an unknown child tag.
    /// </summary>
    [Theory]
    [InlineData("<Register address='256'><Name>R</Name></Register>", "Invalid register address")]
    [InlineData("<ConfigItem><Name>C</Name></ConfigItem>", "<ConfigItem> tag parent")]
    [InlineData("<DataGroup><Name>G</Name><DataItem><Name>D</Name><Bits>x</Bits></DataItem></DataGroup>", "Invalid bit count 'x'")]
    [InlineData("<DataGroup><Name>G</Name><DataItem><Name>D</Name><Color>red</Color></DataItem></DataGroup>", "Unknown tag")]
    public void ParseErrorsThrow(string body, string message)
    {
        Exception ex = Assert.ThrowsAny<Exception>(() => new FirmwareDefinition().XML_parse(WriteDefinition(body)));
        Assert.Contains(message, ex.Message);
    }

    [Fact]
    public void CommandsLoadPastEightyFiveAndASeventeenthOptionIsRefused()
    {
        string commands = "";
        string options = "";
        for (int i = 0; i < 86; i++)
            commands += "<Command><Name>C" + i + "</Name><Address>" + i + "</Address></Command>";
        for (int i = 0; i < 17; i++)
            options += "<Option><Name>O" + i + "</Name><Value>" + i + "</Value></Option>";
        FirmwareDefinition firmware = new FirmwareDefinition();

        Assert.Equal(1, firmware.XML_parse(WriteDefinition(commands)));
        Assert.Equal(86u, firmware.GetCommandCount());
        // Each command is looked up by its address, here equal to its position.
        Assert.Equal("C85", firmware.GetCommandName(85));
        Exception ex = Assert.ThrowsAny<Exception>(() => new FirmwareDefinition().XML_parse(WriteDefinition("<ConfigGroup><Name>G</Name><ConfigItem><Name>C</Name>" + options + "</ConfigItem></ConfigGroup>")));
        Assert.Contains("Number of options exceeded", ex.Message);
    }

    [Fact]
    public void ItemsDecodeEachDataTypeFromTheirRegisters()
    {
        FirmwareDefinition firmware = LoadExample();

        // 0x85 is binary 10000101: bit 0 sets Output, the field from bit 1 reads 10, giving option
        // 2, and bit 7 belongs to neither.
        firmware.SetRegisterContents(0, 0x85);          // output on, filter 2, bit 7 beside them
        firmware.SetRegisterContents(1, 0xABCD0064);    // sample rate 100 in the low half
        // Item 4 is an int32, so the whole register cast to int gives -5.
        firmware.SetRegisterContents(2, 0xFFFFFFFB);
        // Accel X is the upper half, 0xFFFE cast to short giving -2; Accel Y is the lower half, 3.
        firmware.SetRegisterContents(16, 0xFFFE0003);
        firmware.SetRegisterContents(17, FloatBits(25.5f));
        // Sample count is a uint32, so all 32 bits come through unchanged.
        firmware.SetRegisterContents(18, 0xFFFFFFF0);
        firmware.SetHiddenRegisterContents(0, FloatBits(1.5f));
        firmware.UpdateItemsFromRegisters(2);

        Assert.True(firmware.GetConfigItem(1).GetBinaryData());
        Assert.Equal(2u, firmware.GetConfigItem(2).GetOptionSelection());
        Assert.Equal(100u, firmware.GetConfigItem(3).GetUIntData());
        Assert.Equal(-5, firmware.GetConfigItem(4).GetIntData());
        Assert.Equal(1.5f, firmware.GetConfigItem(6).GetFloatData());
        Assert.Equal(-2, firmware.GetDataItem(1).GetIntData());
        Assert.Equal(3, firmware.GetDataItem(2).GetIntData());
        Assert.Equal(25.5f, firmware.GetDataItem(3).GetFloatData());
        Assert.Equal(0xFFFFFFF0u, firmware.GetDataItem(4).GetUIntData());

        // Config items get their index as a prefix, while a group's SetTitle leaves its plain
        // name.
        Assert.Equal("(1) Output", firmware.GetConfigItem(1).Text);
        Assert.Equal("Settings", firmware.GetConfigItem(0).Text);
        firmware.GetConfigItem(0).SetBaseText("Main");
        firmware.GetConfigItem(0).SetTitle();
        Assert.Equal("Main", firmware.GetConfigItem(0).Text);
        // Data items are never retitled, so their Text matches the graph's curve labels.
        Assert.Equal("Accel X", firmware.GetDataItem(1).Text);
    }

    [Fact]
    public void ItemsWriteTheirFieldsBackWithoutTouchingNeighbours()
    {
        FirmwareDefinition firmware = LoadExample();
        // Bit 7 must survive the write: clearing Output and writing option 3 into bits 1 and 2
        // gives 0x86.
        firmware.SetRegisterContents(0, 0x81);
        firmware.SetRegisterContents(1, 0xABCD0064);

        firmware.GetConfigItem(1).SetBinaryData(false);
        firmware.GetConfigItem(2).SetOptionSelection(3);
        firmware.GetConfigItem(3).SetUIntData(500);
        firmware.GetConfigItem(4).SetIntData(-7);
        firmware.GetConfigItem(6).SetFloatData(2.25f);
        firmware.UpdateRegistersFromItems();

        Assert.Equal(0x86u, firmware.GetRegister(0).Contents);
        // 500 is 0x1F4; the field mask replaces only the low half, so 0xABCD stays.
        Assert.Equal(0xABCD01F4u, firmware.GetRegister(1).Contents);
        // An int32 item overwrites the whole register: -7 as a uint is 0xFFFFFFF9.
        Assert.Equal(0xFFFFFFF9u, firmware.GetRegister(2).Contents);
        // The hidden float item lands in hidden register 0, not in regular register 0.
        Assert.Equal(FloatBits(2.25f), firmware.GetHiddenRegister(0).Contents);
    }
}
