#!/usr/bin/env python3
"""Stand-in for an NTM-series meter (a device): plays one meter on standard input and output.

socat joins it to a pseudo-terminal that the program opens as its serial port (see start-meter.sh).
It echoes what it receives (CR as CR LF), takes "S" + address + command + CR, answers "*" (done),
"?" (not understood) or a value, keeps every setting it is sent and answers the SHOW, SHOW<n> and
SHOWACT<n> listings from what it keeps. A line for another address gets only the prompt "*".
Each line it receives is appended to the log.
"""
import argparse
import os

CHANNEL_WORDS = {
    "MODE": "LEVEL", "LIM": "ON", "CHAR": "LINEAR", "TUNIT": "SEC", "PEAK": "OFF", "UNITS": "",
    "HH": "100", "H": "80", "L": "20", "LL": "0", "UR": "0", "OR": "100", "DL": "0", "DH": "100",
    "DLYHH": "0", "DLYH": "0", "DLYL": "0", "DLYLL": "0",
    "MSGHH": "", "MSGH": "", "MSGL": "", "MSGLL": "", "MSGOR": "", "MSGUR": "", "DSPOR": "", "DSPUR": "",
    "RLYHH": "----", "RLYH": "----", "RLYL": "----", "RLYLL": "----", "RLYN": "----",
    "ACTHH": "", "ACTH": "", "ACTL": "", "ACTLL": "", "ACTN": "", "ACTPANIC": "",
    "SCALE": "1", "OFFSET": "0", "GACO": "1", "OFCO": "0", "DGACO": "1", "DOFCO": "0",
    "DSCALE": "1", "DOFFSET": "0", "READ": "", "DOUT": "0",
}
GLOBAL_WORDS = ["STOP", "RUN", "WRITE", "RESET", "DEFAULT", "SETUP", "LOC", "NET", "SCI", "FIX", "ADDR",
                "IDELAY", "STIMER", "BAUD", "POLL", "PASSWORD", "SHOWACT", "SHOW"]
WORDS = sorted(list(CHANNEL_WORDS) + GLOBAL_WORDS, key=len, reverse=True)
PROMPT = "Press ENTER to show next, BACKSPACE to show previous, ESC to quit."


class Meter:
    def __init__(self, args):
        self.args = args
        self.address = args.address
        self.password = args.password
        self.unlocked = not self.password
        self.model = args.model
        self.factory()
        self.line = ""
        self.screens = None      # the screens of the listing being shown
        self.screen = 0

    def factory(self):
        self.settings = {"BAUD": "9600", "POLL": "OFF", "FIX": "0", "RESPONSE": "LOC", "IDELAY": "0", "STIMER": "0"}
        self.channels = {(word, n): value for word, value in CHANNEL_WORDS.items() for n in "1234"}

    def channel_count(self):
        return int(self.model[3]) if self.model[3] in "123" else 4

    def get(self, word, n):
        return self.channels[(word, str(n))]

    def write(self, text):
        os.write(1, text.encode("latin-1"))

    def log(self, line):
        with open(self.args.log, "a") as log:
            log.write(line + "\n")

    def receive(self, char):
        if char == "\x1b":
            self.screens = None
            self.line = ""
            self.write("\r\n*")
        elif self.screens is not None:
            if char == "\r":
                self.show_screen(self.screen + 1)
            elif char == "\b":
                self.show_screen(max(self.screen - 1, 0))
        elif char == "\r":
            self.write("\r\n")
            line, self.line = self.line, ""
            self.log(line)
            self.write(self.answer(line))
        elif char == "\b":
            self.line = self.line[:-1]
            self.write(char)
        elif char != "\n":
            self.line += char
            self.write(char)

    def show_screen(self, index):
        if index >= len(self.screens):
            self.screens = None
            self.write("*")
            return
        self.screen = index
        self.write("\r\n".join(self.screens[index] + [PROMPT]) + "\r\n")

    def answer(self, line):
        own = "S" + self.address
        if not line.startswith(own):
            return "*"
        command = line[len(own):]
        if not self.unlocked:
            if command == self.password:
                self.unlocked = True
                return "*"
            return "ENTER PASSWORD\r\n?"
        if command == "":
            return "?"
        for word in WORDS:
            if not command.startswith(word):
                continue
            rest = command[len(word):]
            if word in GLOBAL_WORDS:
                return self.global_command(word, rest)
            if rest[:1] in ("1", "2", "3", "4"):
                return self.channel_command(word, rest[0], rest[1:])
        return "?"

    def global_command(self, word, value):
        if word in ("STOP", "RUN", "WRITE"):
            return "*"
        if word == "RESET":
            self.unlocked = not self.password
            return "*"
        if word == "DEFAULT":
            self.factory()
            return "*\r\nNTM READY\r\n*"
        if word == "SETUP":
            self.model = value
        elif word in ("LOC", "NET"):
            self.settings["RESPONSE"] = word
        elif word == "SCI":
            self.settings["FIX"] = "SCI"
        elif word == "ADDR":
            self.address = value
        elif word == "PASSWORD":
            self.password = value
        elif word == "SHOW" and value == "":
            return self.show()
        elif word in ("SHOW", "SHOWACT") and value not in ("1", "2", "3", "4"):
            return "?"
        elif word == "SHOW":
            self.screens = self.show_channel(value)
            self.show_screen(0)
            return ""
        elif word == "SHOWACT":
            return self.show_actions(value)
        elif value == "":
            return self.settings[word] + "\r\n*"
        else:
            self.settings[word] = value
        return "*"

    def channel_command(self, word, n, value):
        if word == "READ":
            raw = 0.0
            if self.args.inputs:
                with open(self.args.inputs) as inputs:
                    raw = float(inputs.read().split()[int(n) - 1])
            reading = float(self.get("GACO", n)) * raw + float(self.get("OFCO", n))
            return "%g\r\n*" % reading
        if value == "":
            return self.get(word, n) + "\r\n*"
        self.channels[(word, n)] = value
        return "*"

    def show(self):
        channels = "Number of Channels:\t%d" % self.channel_count()
        if self.args.firmware == "1.01":
            channels = "Address:\t%s\t" % self.address + channels
        fix = "8" if self.settings["FIX"] == "SCI" else self.settings["FIX"]
        lines = ["", "NTM METER", "Model: NTM-" + self.model, channels, "Baud:\t" + self.settings["BAUD"],
                 "Polling:\t%s\tSerial DFix:\t%s" % (self.settings["POLL"], fix),
                 "Response:\t%s\tIDELAY:\t%s" % (self.settings["RESPONSE"], self.settings["IDELAY"])]
        return "\r\n".join(lines) + "\r\n*"

    def show_channel(self, n):
        g = lambda word: self.get(word, n)
        title = "SHOW%s   NTM" % n
        first = [title, "SFTW %s   HARD 1.00" % self.args.firmware, "ZERO\t\tIRNG\t%FS\tURNG\tOVER",
                 "\t\t+00000000\t+00.000\t00.000\t00.000", "+000000\t(Displayed Value)", "ENGINEERING UNITS",
                 "(Default: 4,4,CLEAR)", "(7)", "<2>", "LAST_CAL_DATE", "UNITS = " + g("UNITS"),
                 "PV _URNG\t" + g("UR"), "PV _LRNG\t" + g("OR"), "PV _SP\t0", "PV _MDMP\t0", "PV _SMPL\t0",
                 "PV _OFFS\t" + g("OFFSET"), "OVERRANGED = %s\tUNDERRANGED = %s" % (g("DSPOR"), g("DSPUR"))]
        limits = ["-" * 41, title, "CH%s MODE: %s    FLOW CHARACTERIZATION: %s" % (n, g("MODE"), g("CHAR")),
                  "        LIMIT   DELAY", "UNDER\t" + g("UR"), "OVER\t" + g("OR")]
        limits += ["%s:\t\t%s\t%s\t" % (level, g(level), g("DLY" + level)) for level in ("HH", "H", "L", "LL")]
        status = [title, "LIMIT CHECKING: " + g("LIM"), "PEAK: " + g("PEAK"), "TIME UNIT: " + g("TUNIT")]
        equations = [title, "EQUATION FROM 4096 COUNT TABLE",
                     "CH%s\t\t=\t\t%s\t*\tX\t+\t%s" % (n, g("SCALE"), g("OFFSET")),
                     "DAC%s\t\t=\t\t%s\t*\tX\t+\t%s" % (n, g("DSCALE"), g("DOFFSET"))]
        equations += ["%s\t\t=\t\t%s" % (level, g(level)) for level in ("HH", "H", "L", "LL")]
        equations += ["SPAN\t\t=\t\t%g" % (float(g("OR")) - float(g("UR")))]
        return [first, limits, status, equations]

    def show_actions(self, n):
        g = lambda word: self.get(word, n)
        lines = ["SHOWACT%s   NTM" % n]
        lines += [level + ":" + "  ".join(g("RLY" + level)) for level in ("HH", "H", "L", "LL", "N")]
        lines += ["", "ACTIONS"] + [level + ":" + g("ACT" + level) for level in ("HH", "H", "L", "LL", "N", "PANIC")]
        lines += ["", "MESSAGES"] + ["%s = %s" % (level, g("MSG" + level)) for level in ("HH", "H", "L", "LL")]
        lines += ["OVERRANGE = " + g("MSGOR"), "UNDERRANGE = " + g("MSGUR")]
        return "\r\n".join(lines) + "\r\n*"


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--model", default="00020003000", help="the 11 characters after NTM")
    parser.add_argument("--firmware", default="1.02", choices=["1.01", "1.02"])
    parser.add_argument("--address", default="1")
    parser.add_argument("--password", default="")
    parser.add_argument("--inputs", help="file with the raw input of channels 1 to 4, read at each READ")
    parser.add_argument("--log", default="meter.log")
    meter = Meter(parser.parse_args())
    while True:
        data = os.read(0, 1)
        if not data:
            break
        meter.receive(data.decode("latin-1"))


if __name__ == "__main__":
    main()
