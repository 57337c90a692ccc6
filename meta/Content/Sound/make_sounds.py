#!/usr/bin/env python3
# Writes SILENT placeholder XACT files (flyball.xgs, Wave Bank.xwb, SFX Bank.xsb, Music Bank.xsb)
# in the binary formats MonoGame 3.8's AudioEngine, WaveBank and SoundBank readers accept
# (see MonoGame.Framework/Audio/Xact/*.cs). Every cue is a simple cue playing a short silent
# 16-bit mono PCM wave once. Replace these with real XACT builds when they exist.
# Usage: python3 make_sounds.py  (writes next to this script; standard library only)
import os
import struct

OUT = os.path.dirname(os.path.abspath(__file__))
WAVE_BANK_NAME = "Wave Bank"  # SoundBank finds its wave bank by this name, not by file name
RATE = 22050
WAVE_SECONDS = [0.2, 0.5]     # wave 0: sfx, wave 1: music
VOLUME_0DB = 0xB4             # XACT volume byte that MonoGame decodes as ~0 dB

# Categories: index = position. maxInstances 0xFF means "no limit" to MonoGame.
# (name, parent index, visibility flags: 1 = background music, 2 = public)
CATEGORIES = [("Global", 0xFFFF, 2), ("Default", 0, 2), ("Music", 0, 3)]
CAT_DEFAULT, CAT_MUSIC = 1, 2
# Variables: (name, flags, init, min, max). Flags: 1 public, 2 read-only, 4 per-cue, 8 reserved.
# Cue.Apply3D needs the per-cue "Distance" and "OrientationAngle" variables to exist.
FLT_MAX = 3.4028234663852886e38
VARIABLES = [
    ("SpeedOfSound", 0x09, 343.5, 0.0, 1000000.0),
    ("ReleaseTime", 0x0F, 0.0, 0.0, 15000.0),
    ("AttackTime", 0x0F, 0.0, 0.0, 15000.0),
    ("NumCueInstances", 0x0F, 0.0, 0.0, 1024.0),
    ("Distance", 0x0D, 0.0, 0.0, FLT_MAX),
    ("DopplerPitchScalar", 0x0D, 1.0, 0.0, 4.0),
    ("OrientationAngle", 0x0D, 0.0, 0.0, 180.0),
]

SIZES = ["Small", "Medium", "Large", "ExtraLarge"]
ACTIONS = ["Jump", "Throw", "Hit", "Death", "Catch", "Land", "Taunt"]
SFX_CUES = ["SplashScreen", "TransitionSwell"]
for side in ["Devil", "Angel"]:
    SFX_CUES += [side + "Grow", side + "SoDeadlyHum", side + "Win"]
    SFX_CUES += [side + size + action for size in SIZES for action in ACTIONS]
SFX_CUES += ["EndGame_AngelTaunt", "EndGame_DevilTaunt", "EndGame_GodHit", "EndGame_SatanHit",
             "BallBounce", "Menu_Back", "Menu_Select", "Menu_MainChange", "Menu_MainFlapLoop"]
SFX_CUES += ["Menu_Change%sP%d" % (what, p) for what in ["Color", "Team", "Level"] for p in range(1, 5)]
MUSIC_CUES = ["MusicMenu", "MusicLevelHeaven", "MusicLevelHell", "MusicLevelEarth",
              "MusicTransitionLevelUp", "MusicTransitionLevelDown",
              "Music_EndGameMusic_DevilsWin", "Music_EndGameMusic_AngelsWin"]


def cstrings(names):
    return b"".join(n.encode("ascii") + b"\0" for n in names)


def fixed(name, size):
    return name.encode("ascii").ljust(size, b"\0")


def write(name, data):
    with open(os.path.join(OUT, name), "wb") as f:
        f.write(data)
    print("wrote %-16s %6d bytes" % (name, len(data)))


def make_xgs():
    # Header: magic, tool/format version (42), crc (unchecked), timestamp, platform, counts, offsets.
    head_size = 77
    cats = b"".join(struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, parent, VOLUME_0DB, vis)
                    for _, parent, vis in CATEGORIES)
    vars_ = b"".join(struct.pack("<Bfff", fl, init, lo, hi) for _, fl, init, lo, hi in VARIABLES)
    cat_names = cstrings(n for n, _, _ in CATEGORIES)
    var_names = cstrings(v[0] for v in VARIABLES)
    cats_off = head_size
    vars_off = cats_off + len(cats)
    cat_names_off = vars_off + len(vars_)
    var_names_off = cat_names_off + len(cat_names)
    head = struct.pack("<4sHHHIIB" "HHHHHHH" "IIIIIIIIIII",
                       b"XGSF", 0, 42, 0, 0, 0, 1,
                       len(CATEGORIES), len(VARIABLES), 0, 0, 0, 0, 0,  # no RPC curves, no DSP
                       cats_off, vars_off, 0, 0, 0, 0,                   # name hash/index tables unused
                       cat_names_off, var_names_off, 0, 0, 0)
    assert len(head) == head_size
    return head + cats + vars_ + cat_names + var_names


def make_xwb():
    waves = [bytes(2 * int(RATE * s)) for s in WAVE_SECONDS]  # 16-bit zero samples = silence
    # MiniWaveFormat bits: tag(2) PCM=0 | channels(3) | rate(18) | blockAlign(8) | 16-bit flag(1)
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    head_size, data_size, entry_size = 52, 96, 24
    meta, offset = b"", 0
    for w in waves:
        samples = len(w) // 2
        meta += struct.pack("<IIIIII", samples << 4, fmt, offset, len(w), 0, 0)  # no loop region
        offset += len(w)
    play = b"".join(waves)
    meta_off = head_size + data_size
    play_off = (meta_off + len(meta) + 2047) // 2048 * 2048  # XACT aligns wave data to 2 KB
    end_meta = meta_off + len(meta)
    # Segments: bank data, entry metadata, seek tables, entry names, wave data.
    segments = [(head_size, data_size), (meta_off, len(meta)), (end_meta, 0), (end_meta, 0),
                (play_off, len(play))]
    head = struct.pack("<4sII", b"WBND", 46, 44) + b"".join(struct.pack("<II", *s) for s in segments)
    bank = struct.pack("<II64sIIIIQ", 0, len(waves), fixed(WAVE_BANK_NAME, 64),
                       entry_size, 0, 4, 0, 0)  # flags 0 = in-memory, no names, alignment 4
    assert len(head) == head_size and len(bank) == data_size
    return (head + bank + meta).ljust(play_off, b"\0") + play


def make_xsb(bank_name, cues, category, wave_index):
    # Header: magic, tool/format version (43), crc (unchecked), timestamp, platform, counts,
    # offsets, bank name. Then the wave bank name table, simple cues, sounds and cue names.
    head_size = 138
    names = cstrings(cues)
    wb_off = head_size
    cues_off = wb_off + 64
    sounds_off = cues_off + 5 * len(cues)
    # One simple sound per cue: flags, category, volume, pitch, priority, filter, track, wave bank.
    sound = struct.pack("<BHBhBHHB", 0, category, VOLUME_0DB, 0, 0, 0, wave_index, 0)
    names_off = sounds_off + len(sound) * len(cues)
    simple = b"".join(struct.pack("<BI", 0, sounds_off + i * len(sound)) for i in range(len(cues)))
    none = 0xFFFFFFFF
    head = struct.pack("<4sHHHIIB" "HHHHBHHH" "IIIIIIIIII64s",
                       b"SDBK", 0, 43, 0, 0, 0, 1,
                       len(cues), 0, 0, len(cues), 1, len(cues), len(names), 0,
                       cues_off, none, names_off, none, none, none, wb_off, none, none, sounds_off,
                       fixed(bank_name, 64))
    assert len(head) == head_size
    return head + fixed(WAVE_BANK_NAME, 64) + simple + sound * len(cues) + names


if __name__ == "__main__":
    assert len(set(SFX_CUES)) == len(SFX_CUES) == 85 and len(MUSIC_CUES) == 8
    write("flyball.xgs", make_xgs())
    write("Wave Bank.xwb", make_xwb())
    write("SFX Bank.xsb", make_xsb("SFX Bank", SFX_CUES, CAT_DEFAULT, 0))
    write("Music Bank.xsb", make_xsb("Music Bank", MUSIC_CUES, CAT_MUSIC, 1))
