#!/usr/bin/env python3
# Stand-in for the sensor board on its serial line: a plain replacement for the device, not the
# board's firmware. It creates a pseudo-terminal and prints its path as its first line. Each line
# on standard input, "ADDRESS WORD [WORD ...]" (decimal or 0x hex), goes out as one packet with
# data: 's' 'n' 'p', the packet descriptor, the address, 4 bytes a word, high byte first, then
# the 16-bit sum of all those bytes, high byte first. More than one word makes a batch (15 at
# most). The line stays open after the input ends, until the stand-in is stopped.
import os
import signal
import sys
import tty

master, slave = os.openpty()
tty.setraw(slave)
print(os.ttyname(slave), flush=True)

for line in sys.stdin:
    numbers = [int(word, 0) for word in line.split()]
    if len(numbers) < 2:
        continue
    address, words = numbers[0], numbers[1:16]
    descriptor = 0x80  # has data
    if len(words) > 1:
        descriptor |= 0x40 | (len(words) << 2)  # a batch of that many words
    packet = bytearray(b"snp") + bytes([descriptor, address & 0xFF])
    for word in words:
        packet += (word & 0xFFFFFFFF).to_bytes(4, "big")
    packet += (sum(packet) & 0xFFFF).to_bytes(2, "big")
    os.write(master, packet)

signal.pause()
