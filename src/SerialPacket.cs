using System;

/// <summary>
/// Bit layout of PacketDescriptor, as used by the properties below: bit 7 HasData, bit 6 IsBatch,
/// bits 5..2 BatchLength, bit 1 IsHiddenAddress, bit 0 CommandFailed.
/// </summary>
class SerialPacket
{
	private byte   _Address;
	private byte   _PacketDescriptor;
	private ushort _Checksum;
	private byte[] Data;

    public SerialPacket()
    {
        HasData       = false;
        IsBatch       = false;
        Address       = 0;
        BatchLength   = 0;
        Checksum      = 0;
        CommandFailed = 0;
        Data          = new byte[64];
    }
/* * * * * * * * * * * * * * * * *\
|  What follows is a series of   |
|  getter and setter methods     |
|  for private members. Some of  |
|  this processing is related to |
|  certain bits in the packet    |
|  being set to indicate certain |
|  things.                       |
\ * * * * * * * * * * * * * * * * */
//###### Address ####
	public byte Address
	{
		get
		{
			 byte outval = _Address; 
			return outval;
		}

		set
		{
			 _Address = value; 
		}
	}
//##### PacketDescriptor #####
    public byte PacketDescriptor
	{
		get
		{
			 byte outval = _PacketDescriptor; 
			return outval;
		}

		set
		{
			 _PacketDescriptor = value; 
		}
	}
//##### Checksum ####
	public UInt16 Checksum
	{
		get
		{
            UInt16 outval = _Checksum;
            return outval;
		}

		set
		{
			 _Checksum = value;
		}
	}
//##### IsBatch ######
	public bool IsBatch
	{
		get
		{
			bool outval;
			if((_PacketDescriptor & 0x40) > 0)
				outval = true;
			else
				outval = false;

			return outval;
		}

		set
		{
            if (value == true)
                _PacketDescriptor |= 0x40;
			else
			{
                // Setting the bit and then toggling it clears it, whatever its previous state.
                _PacketDescriptor |= 0x40;
                _PacketDescriptor ^= 0x40;
			}
		}
	}
//##### HasData ######
	public bool HasData
	{
		get
		{
			bool outval;

			if((_PacketDescriptor & 0x80) > 0)
				outval = true;
			else
				outval = false;

            return outval;
		}

		set
		{
            if (true == value)
                _PacketDescriptor |= 0x80;
            else
            {
                _PacketDescriptor |= 0x80;
                _PacketDescriptor ^= 0x80;
            }
		}
	}
//##### IsHiddenAddress #####
	public bool IsHiddenAddress
	{
		get
		{
			bool outval;

			if((_PacketDescriptor & 0x02) > 0)
				outval = true;
			else
				outval = false;

            return outval;
		}

		set
		{
            if (true == value)
                _PacketDescriptor |= 0x02;
            else
            {
                _PacketDescriptor |= 0x02;
                _PacketDescriptor ^= 0x02;
            }
		}
	}
//##### BatchLength #####
	public byte BatchLength
	{
		get
		{
			byte outval;

			outval = (byte)((_PacketDescriptor >> 2) & 0x0F);

            return outval;
		}

		set
		{
			// Only 0..15 fit, so a value of 18 is stored as 2.
			value &= 0x0F; // only have 4 bits to hold batch length
            _PacketDescriptor |= 0x3C; // perform some bit masking
            _PacketDescriptor ^= 0x3C; // perform some bit masking
            _PacketDescriptor |= (byte)(value << 2);
		}
	}
//##### CommandFailed #####
	public byte CommandFailed
	{
		get
		{
			byte outval;

			outval = (byte)((_PacketDescriptor) & 0x01);

            return outval;
		}
        
        set
		{
			value &= 0x01; // Has at most 1 bit set high
            _PacketDescriptor |= 0x01; // Clear low bit
            _PacketDescriptor ^= 0x01; // Clear low bit
            _PacketDescriptor |= value;
		}
	}

//##### DataLength #####
	public byte DataLength
	{
		get
		{
			// Four bytes per item. A batch of 15 gives 60, which fits the 64-byte buffer. Without
			// HasData the length is 0.
			byte outval;
			// check if this packet has data associated with it
			if ((HasData == true) && (IsBatch == true))
			{
				// entire batch is sent at once
				outval = (byte)(BatchLength * 4);
			}
			else if ((HasData == true) && (IsBatch == false))
			{
				// only sending a single item
				outval = 4;
			}
			else
			{
				outval = 0;
			}

            return outval;
		}
	}

//##### PacketLength #####
	public byte PacketLength
	{
		get
		{
			byte outval;

			// Example: one item gives 4 + 7 = 11 bytes, and a full batch gives 60 + 7 = 67.
			outval =(byte)(DataLength + 3 + 4);

            return outval;
		}
	}

//### Data ###
	public void SetDataByte(int index, byte value)
	{
		// No bound check; an index outside 0..63 throws.
		Data[index] = value;
	}

	public byte GetDataByte(int index)
	{
		byte outval = Data[index];

        return outval;
	}

	/// <summary>
	/// Set the descriptor, address and data bytes first. The sum covers 's', 'n', 'p', the
	/// descriptor, the address and the first DataLength data bytes, wrapping modulo 65536. The
	/// three letters alone add 0x151.
	/// </summary>
	public void ComputeChecksum()
	{
		UInt16 csum = 0;

		csum += (byte)'s';  //hex 73
		csum += (byte)'n';  //hex 6e
		csum += (byte)'p';  //hex 70

		csum += PacketDescriptor;
		csum += Address;

		for (int i = 0; i < DataLength; i++)
		{
			csum += Data[i];
		}

		_Checksum = csum;
	}

}
