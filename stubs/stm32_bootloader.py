#!/usr/bin/env python3
# Stand-in for the STM32's serial bootloader (a device), not the chip's own ROM code. It creates a
# pseudo-terminal and prints its path as its first line, then answers on it: the init byte 0x7F with
# ACK; each command as a byte and its complement, NACK for a bad pair or a bad checksum; Erase 0x43
# with FF 00 (global erase) clears its memory; Write Memory 0x31 stores bytes; Read Memory 0x11 sends
# back what it holds (0xFF where nothing was written); Go 0x21 prints "go 0xADDRESS" and, for each
# contiguous run of written memory, its start address and length. It runs until it is stopped.
import os
import sys
import termios
import tty

ACK, NACK = 0x79, 0x1F
master, slave = os.openpty()
tty.setraw(slave)
print(os.ttyname(slave), flush=True)
memory = {}


def read(count):
    data = b""
    while len(data) < count:
        data += os.read(master, count - len(data))
    return data


def send(*values):
    os.write(master, bytes(values))


def xor(data):
    result = 0
    for value in data:
        result ^= value
    return result


while True:
    command = read(1)[0]
    if command == 0x7F:
        send(ACK)
        # A pty drops the even parity that the programmer asks for, and Mono's SerialPort.Open
        # then fails unless its settings change something else: so at each connection the line
        # goes back to 38400 baud, ready for the next run.
        attributes = termios.tcgetattr(slave)
        attributes[4] = attributes[5] = termios.B38400
        termios.tcsetattr(slave, termios.TCSANOW, attributes)
        continue
    if command ^ read(1)[0] != 0xFF or command not in (0x43, 0x31, 0x11, 0x21):
        send(NACK)
        continue
    send(ACK)
    if command == 0x43:
        if read(2) != b"\xff\x00":
            send(NACK)
            continue
        memory.clear()
        send(ACK)
        continue
    # Write, Read and Go take an address next: 4 bytes, high first, and their XOR
    data = read(5)
    if xor(data[:4]) != data[4]:
        send(NACK)
        continue
    send(ACK)
    address = int.from_bytes(data[:4], "big")
    if command == 0x31:
        count = read(1)
        data = read(count[0] + 1)
        if xor(count + data) != read(1)[0]:
            send(NACK)
            continue
        for offset, value in enumerate(data):
            memory[address + offset] = value
        send(ACK)
    elif command == 0x11:
        count = read(2)
        if count[0] ^ count[1] != 0xFF:
            send(NACK)
            continue
        send(ACK, *[memory.get(address + offset, 0xFF) for offset in range(count[0] + 1)])
    else:
        print("go 0x%08X" % address)
        runs = []
        for written in sorted(memory):
            if runs and runs[-1][0] + runs[-1][1] == written:
                runs[-1][1] += 1
            else:
                runs.append([written, 1])
        for start, length in runs:
            print("0x%08X %d" % (start, length))
        sys.stdout.flush()
