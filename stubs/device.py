# Stand-in for a serial device: a pseudo-terminal that answers each line in upper case.
import os, pty, tty

master, port = pty.openpty()
tty.setraw(port)
print(os.ttyname(port), flush=True)
line = b""
while True:
    line += os.read(master, 1)
    if line.endswith(b"\n"):
        os.write(master, line.upper())
        line = b""
