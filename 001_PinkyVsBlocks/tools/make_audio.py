#!/usr/bin/env python3
"""Writes the game's XACT files (settings, wave bank, sound bank) as MonoGame's XACT readers take
them, since no tool on these machines builds XACT projects. The waves are placeholder tones.
Run from the game folder: python3 tools/make_audio.py"""
import math, struct

OUT = 'data/Audio/'
RATE = 22050
CATEGORIES = ['Global', 'Default', 'Music']
# cue: (category, tone in Hz, seconds, loops)
CUES = {
    'gametheme': ('Music', 220, 1.0, True),
    'block': ('Default', 330, 0.08, False),
    'line': ('Default', 660, 0.2, False),
    'gate': ('Default', 440, 0.3, False),
    'teleport': ('Default', 880, 0.25, False),
    'boing': ('Default', 550, 0.12, False),
    'splash': ('Default', 110, 0.4, False),
}
u8 = lambda v: struct.pack('<B', v)
u16 = lambda v: struct.pack('<H', v)
i16 = lambda v: struct.pack('<h', v)
u32 = lambda v: struct.pack('<I', v)
name64 = lambda s: s.encode('ascii').ljust(64, b'\0')

def settings():
    records = b''.join(u8(255) + u16(0) + u16(0) + u8(0) + u16(0xFFFF) + u8(0xB4) + u8(0) for _ in CATEGORIES)
    names = b''.join(c.encode('ascii') + b'\0' for c in CATEGORIES)
    rec_off, names_off = 77, 77 + len(records)
    end = names_off + len(names)
    header = (b'XGSF' + u16(46) + u16(42) + u16(0) + bytes(8) + u8(1) + u16(len(CATEGORIES)) + u16(0) + u16(0) + u16(0)
              + u16(0) + u16(0) + u16(0) + u32(rec_off) + u32(end) + bytes(16) + u32(names_off) + u32(end) + u32(end) + u32(0) + u32(end))
    assert len(header) == 77
    return header + records + names

def tone(freq, seconds):
    n = int(RATE * seconds)
    return b''.join(i16(int(6000 * math.sin(2 * math.pi * freq * i / RATE) * min(1, (n - i) / 200))) for i in range(n))

def wavebank():
    waves = [tone(f, s) for _, f, s, _ in CUES.values()]
    meta, data = b'', b''
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    for w in waves:
        meta += u32(0) + u32(fmt) + u32(len(data)) + u32(len(w)) + u32(0) + u32(0)
        data += w
    bank = u32(0) + u32(len(waves)) + name64('waves') + u32(24) + u32(64) + u32(4) + u32(0) + bytes(8)
    bank_off = 52
    meta_off = bank_off + len(bank)
    data_off = meta_off + len(meta)
    header = b'WBND' + u32(46) + u32(44) + u32(bank_off) + u32(len(bank)) + u32(meta_off) + u32(len(meta)) + u32(0) + u32(0) + u32(0) + u32(0) + u32(data_off) + u32(len(data))
    assert len(header) == 52
    return header + bank + meta + data

def soundbank():
    names = b''.join(c.encode('ascii') + b'\0' for c in CUES)
    wb_off = 74
    names_off = wb_off + 64
    cues_off = names_off + len(names)
    sounds_off = cues_off + 5 * len(CUES)
    sounds, cues = b'', b''
    for track, (cue, (cat, _, _, loops)) in enumerate(CUES.items()):
        off = sounds_off + len(sounds)
        cues += u8(0) + u32(off)
        common = u16(CATEGORIES.index(cat)) + u8(0xB4) + i16(0) + u8(0) + u16(0)
        if loops:
            events_off = off + 10 + 9
            sounds += u8(1) + common + u8(1) + u8(0xB4) + u32(events_off) + u16(0) + u16(0)
            sounds += u8(1) + u32(1) + u16(0) + u8(0) + u8(0) + u16(track) + u8(0) + u8(255) + u16(0) + u16(0)
        else:
            sounds += u8(0) + common + u16(track) + u8(0)
    header = (b'SDBK' + u16(46) + u16(43) + u16(0) + bytes(8) + u8(1) + u16(len(CUES)) + u16(0) + u16(0) + u16(0) + u8(1)
              + u16(len(CUES)) + u16(len(names)) + u16(0) + u32(cues_off) + u32(0xFFFFFFFF) + u32(names_off) + bytes(12) + u32(wb_off) + bytes(12))
    assert len(header) == 74
    return header + name64('waves') + names + cues + sounds

for name, data in (('PinkyVsBlocks.xgs', settings()), ('waves.xwb', wavebank()), ('sounds.xsb', soundbank())):
    with open(OUT + name, 'wb') as f:
        f.write(data)
