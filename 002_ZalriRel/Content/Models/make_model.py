#!/usr/bin/env python3
"""Writes the engine's placeholder model, a unit cube with a BasicEffect, as an XNB file that
MonoGame's ModelReader takes (this machine's content builder cannot import models).
Run from this folder: python3 make_model.py"""
import struct

def s7(n):
    out = b''
    while True:
        b, n = n & 0x7f, n >> 7
        out += bytes([b | (0x80 if n else 0)])
        if not n:
            return out

def string(s):
    return s7(len(s)) + s.encode('utf-8')

f = lambda *v: struct.pack('<%df' % len(v), *v)
i32 = lambda *v: struct.pack('<%di' % len(v), *v)

vertices, indices = b'', []
for axis in range(3):
    for sign in (1, -1):
        n = [0, 0, 0]
        n[axis] = sign
        u, v = [(axis + 1) % 3, (axis + 2) % 3]
        corners = []
        for cu, cv in ((-1, -1), (1, -1), (1, 1), (-1, 1)):
            p = [0.0, 0.0, 0.0]
            p[axis], p[u], p[v] = 0.5 * sign, 0.5 * cu, 0.5 * cv
            corners.append(p)
            vertices += f(*p) + f(*n) + f((cu + 1) / 2, (cv + 1) / 2)
        base = len(indices) // 6 * 4
        # Front faces turn clockwise: the cross product of the edges points into the cube.
        a, b, c = corners[0], corners[1], corners[2]
        cross = [(b[(k + 1) % 3] - a[(k + 1) % 3]) * (c[(k + 2) % 3] - a[(k + 2) % 3]) - (b[(k + 2) % 3] - a[(k + 2) % 3]) * (c[(k + 1) % 3] - a[(k + 1) % 3]) for k in range(3)]
        tri = [0, 1, 2, 0, 2, 3] if sum(cross[k] * n[k] for k in range(3)) < 0 else [0, 2, 1, 0, 3, 2]
        indices += [base + t for t in tri]

READERS = ['ModelReader', 'VertexBufferReader', 'VertexDeclarationReader', 'IndexBufferReader', 'BasicEffectReader']
body = s7(len(READERS)) + b''.join(string('Microsoft.Xna.Framework.Content.%s, MonoGame.Framework' % r) + i32(0) for r in READERS)
body += s7(3)
# Model: one bone (identity), one mesh with one part using shared resources 1..3, root bone 0.
body += s7(1) + i32(1) + s7(0) + f(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1) + bytes([0]) + i32(0)
body += i32(1) + s7(0) + bytes([1]) + f(0, 0, 0, 0.75 ** 0.5) + s7(0) + i32(1)
body += i32(0, 24, 0, 12) + s7(0) + s7(1) + s7(2) + s7(3)
body += bytes([1]) + s7(0)
# Shared resources: vertex buffer (position, normal, uv), 16-bit index buffer, white BasicEffect.
body += s7(2) + i32(32, 3, 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0) + i32(24) + vertices
body += s7(4) + bytes([1]) + i32(len(indices) * 2) + struct.pack('<%dH' % len(indices), *indices)
body += s7(5) + string('') + f(1, 1, 1, 0, 0, 0, 0, 0, 0, 16, 1) + bytes([0])
with open('cube.xnb', 'wb') as out:
    out.write(b'XNBd' + bytes([5, 0]) + i32(10 + len(body)) + body)
