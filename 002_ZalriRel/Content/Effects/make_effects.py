#!/usr/bin/env python3
"""Writes the engine's effects as finished MonoGame DesktopGL effects: XNB files holding an MGFX
(version 10) effect with GLSL shaders, since no tool on these machines compiles HLSL.
Run from this folder: python3 make_effects.py"""
import struct, zlib, os

def s7(n):
    out = b''
    while True:
        b = n & 0x7f
        n >>= 7
        out += bytes([b | (0x80 if n else 0)])
        if not n:
            return out

def string(s):
    b = s.encode('utf-8')
    return s7(len(b)) + b

i32 = lambda v: struct.pack('<i', v)

# Parameter: (name, class, type, rows, cols); class 0 scalar, 1 vector, 2 matrix, 3 object; type 1 bool, 3 single, 7 texture2D
def param(name, cls, typ, rows, cols):
    out = bytes([cls, typ]) + string(name) + string('') + i32(0) + bytes([rows, cols]) + i32(0) + i32(0)
    if typ in (1, 2, 3):
        out += struct.pack('<%df' % (rows * cols), *([0.0] * (rows * cols)))
    return out

FLOAT = lambda n: (n, 0, 3, 1, 1)
VEC = lambda n, k: (n, 1, 3, 1, k)
MAT = lambda n: (n, 2, 3, 4, 4)
BOOL = lambda n: (n, 0, 1, 1, 1)
TEX = lambda n: (n, 3, 7, 0, 0)

def effect(params, cbuffers, shaders, techniques):
    """cbuffers: [(glsl name, [(param name, byte offset)])]; shaders: [(is_vertex, glsl, samplers, cbuffer indexes, attributes)];
    samplers: [(glsl name, slot, texture param name)]; attributes: [(glsl name, usage, index)];
    techniques: [(name, [(pass name, vs index, ps index)])]"""
    names = [p[0] for p in params]
    body = i32(len(cbuffers))
    for cname, members in cbuffers:
        size = max(off + 64 if names.index(n) < len(params) and params[names.index(n)][1] == 2 else off + 16 for n, off in members)
        body += string(cname) + struct.pack('<h', size) + i32(len(members))
        for n, off in members:
            body += i32(names.index(n)) + struct.pack('<H', off)
    body += i32(len(shaders))
    for is_vertex, glsl, samplers, cbs, attributes in shaders:
        src = glsl.encode('ascii')
        body += bytes([1 if is_vertex else 0]) + i32(len(src)) + src + bytes([len(samplers)])
        for sname, slot, tex in samplers:
            body += bytes([0, slot, slot, 0]) + string(sname) + bytes([names.index(tex)])
        body += bytes([len(cbs)] + cbs) + bytes([len(attributes)])
        for aname, usage, index in attributes:
            body += string(aname) + bytes([usage, index]) + struct.pack('<h', 0)
    body += i32(len(params)) + b''.join(param(*p) for p in params)
    body += i32(len(techniques))
    for tname, passes in techniques:
        body += string(tname) + i32(0) + i32(len(passes))
        for pname, vs, ps in passes:
            body += string(pname) + i32(0) + i32(vs) + i32(ps) + bytes([0, 0, 0])
    mgfx = b'MGFX' + bytes([10, 0]) + struct.pack('<I', zlib.crc32(body)) + body + b'MGFX'
    reader = string('Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework') + i32(0)
    payload = s7(1) + reader + s7(0) + s7(1) + i32(len(mgfx)) + mgfx
    return b'XNBd' + bytes([5, 0]) + i32(10 + len(payload)) + payload

def write(path, data):
    os.makedirs(os.path.dirname(path) or ".", exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)

# Post-process effects: pixel shaders drawn through SpriteBatch, which keeps its own vertex shader.
PS_HEAD = 'uniform vec4 ps_uniforms_vec4[%d]; uniform sampler2D ps_s0; varying vec4 vFrontColor; varying vec4 vTexCoord0;\n'
def post(path, glsl, uniforms=(), technique='Technique1', extra_samplers=()):
    params = [TEX('Texture')] + [VEC(n, k) if k > 1 else FLOAT(n) for n, k in uniforms] + [TEX(t) for _, _, t in extra_samplers]
    members = [(n, 16 * i) for i, (n, k) in enumerate(uniforms)]
    cbuffers = [('ps_uniforms_vec4', members)] if members else []
    samplers = [('ps_s0', 0, 'Texture')] + list(extra_samplers)
    shader = (False, PS_HEAD % max(1, len(uniforms)) + ''.join('uniform sampler2D %s;\n' % s for s, _, _ in extra_samplers) + glsl, samplers, [0] if members else [], [])
    write(path, effect(params, cbuffers, [shader], [(technique, [('Pass1', -1, 0)])]))

P = 'Postprocess/'
post(P + 'fade.xnb', 'void main(){ vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor; gl_FragColor = vec4(c.rgb * ps_uniforms_vec4[0].x, c.a); }',
     [('light', 1)])
post(P + 'blackwhite.xnb', 'void main(){ vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor; float g = dot(c.rgb, vec3(0.299, 0.587, 0.114)); gl_FragColor = vec4(g, g, g, c.a); }')
post(P + 'cartoon.xnb', 'void main(){ vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor; gl_FragColor = vec4(floor(c.rgb * 4.0 + 0.5) / 4.0, c.a); }')
post(P + 'radiantblur.xnb', 'void main(){ vec2 uv = vTexCoord0.xy; vec2 d = (uv - vec2(0.5)) * 0.02; vec4 c = vec4(0.0);\n'
     ' for (int i = 0; i < 8; i++) c += texture2D(ps_s0, uv - d * float(i)); gl_FragColor = c / 8.0 * vFrontColor; }')
post(P + 'wiggle.xnb', 'void main(){ float t = ps_uniforms_vec4[0].x; vec2 uv = vTexCoord0.xy;\n'
     ' uv += vec2(sin(uv.y * 40.0 + t * 6.0), cos(uv.x * 40.0 + t * 6.0)) * 0.005; gl_FragColor = texture2D(ps_s0, uv) * vFrontColor; }',
     [('fTimer', 1)])
post(P + 'bloom.xnb', 'void main(){ vec2 uv = vTexCoord0.xy; vec4 c = texture2D(ps_s0, uv); vec3 glow = vec3(0.0);\n'
     ' for (int x = -2; x <= 2; x++) for (int y = -2; y <= 2; y++) { vec3 s = texture2D(ps_s0, uv + vec2(float(x), float(y)) * 0.003).rgb;\n'
     '  glow += max(s - vec3(0.6), vec3(0.0)); }\n gl_FragColor = vec4(c.rgb + glow / 25.0 * 2.5, c.a) * vFrontColor; }')
post(P + 'EdgeDetect.xnb', 'void main(){ vec2 uv = vTexCoord0.xy; vec2 px = ps_uniforms_vec4[0].x / ps_uniforms_vec4[2].xy;\n'
     ' vec4 n1 = texture2D(ps_s1, uv - px); vec4 n2 = texture2D(ps_s1, uv + px); vec4 n3 = texture2D(ps_s1, uv + vec2(px.x, -px.y)); vec4 n4 = texture2D(ps_s1, uv - vec2(px.x, -px.y));\n'
     ' vec4 d = abs(n1 - n2) + abs(n3 - n4); float edge = clamp((d.r + d.g + d.b + d.a) * ps_uniforms_vec4[1].x, 0.0, 1.0);\n'
     ' vec4 c = texture2D(ps_s0, uv) * vFrontColor; gl_FragColor = vec4(c.rgb * (1.0 - edge), c.a); }',
     [('EdgeWidth', 1), ('EdgeIntensity', 1), ('ScreenResolution', 2)], 'EdgeDetect', [('ps_s1', 1, 'NormalDepthTexture')])

# Render effects for models: World, View and Projection place the vertices; DiffuseColor, Texture and
# TextureEnabled colour them, lit by one light from above and in front.
VS = '''uniform vec4 vs_uniforms_vec4[12]; uniform vec4 posFixup;
attribute vec4 vs_v0; attribute vec4 vs_v1; attribute vec4 vs_v2;
varying vec4 vTexCoord0; varying vec4 vNormal; varying vec4 vView;
vec4 mul(vec4 p, int m){ return vec4(dot(p, vs_uniforms_vec4[m]), dot(p, vs_uniforms_vec4[m + 1]), dot(p, vs_uniforms_vec4[m + 2]), dot(p, vs_uniforms_vec4[m + 3])); }
void main(){ vec4 w = mul(vec4(vs_v0.xyz, 1.0), 0); vec4 v = mul(w, 4); gl_Position = mul(v, 8);
 vNormal = vec4(normalize(mul(vec4(vs_v1.xyz, 0.0), 0).xyz), 0.0); vTexCoord0 = vs_v2; vView = v;
 gl_Position.y = gl_Position.y * posFixup.y; gl_Position.xy += posFixup.zw * gl_Position.ww; gl_Position.z = gl_Position.z * 2.0 - gl_Position.w; }
'''
PS_RENDER = '''uniform vec4 ps_uniforms_vec4[2]; uniform sampler2D ps_s0; varying vec4 vTexCoord0; varying vec4 vNormal; varying vec4 vView;
void main(){ vec3 n = normalize(vNormal.xyz); float l = max(dot(n, normalize(vec3(0.4, 1.0, 0.6))), 0.0);
 vec4 base = ps_uniforms_vec4[1].x > 0.5 ? texture2D(ps_s0, vTexCoord0.xy) : vec4(1.0); vec3 diffuse = ps_uniforms_vec4[0].xyz * base.rgb;
 %s }'''
SHADING = {
    'Lambert': 'gl_FragColor = vec4(diffuse * (0.25 + 0.75 * l), base.a);',
    'BasicEffect': 'gl_FragColor = vec4(diffuse * (0.25 + 0.75 * l), base.a);',
    'ShaderModelEffect': 'gl_FragColor = vec4(diffuse * (0.25 + 0.75 * l), base.a);',
    'Toon': 'gl_FragColor = vec4(diffuse * (0.3 + 0.7 * floor(l * 3.0 + 0.5) / 3.0), base.a);',
    'NormalLamberToon': 'gl_FragColor = vec4(diffuse * (0.3 + 0.7 * floor(l * 3.0 + 0.5) / 3.0), base.a);',
    'NormalDepth': 'gl_FragColor = vec4(n * 0.5 + 0.5, clamp(-vView.z / 100.0, 0.0, 1.0));',
    'Enviroment/Multitextured': 'gl_FragColor = vec4(diffuse * (0.25 + 0.75 * l), base.a);',
    'Enviroment/Water': 'gl_FragColor = vec4(mix(diffuse, vec3(0.1, 0.3, 0.6), 0.5) * (0.4 + 0.6 * l), 0.8);',
    'Enviroment/Ocean': 'gl_FragColor = vec4(mix(diffuse, vec3(0.0, 0.2, 0.5), 0.6) * (0.4 + 0.6 * l), 1.0);',
    'Enviroment/EnvironmentMap': 'gl_FragColor = vec4(mix(diffuse * l, vec3(0.6, 0.7, 0.8), pow(1.0 - max(n.z, 0.0), 2.0)), base.a);',
}
RENDER_PARAMS = [MAT('World'), MAT('View'), MAT('Projection'), VEC('DiffuseColor', 3), BOOL('TextureEnabled'), TEX('Texture')]
RENDER_CB = [('vs_uniforms_vec4', [('World', 0), ('View', 64), ('Projection', 128)]), ('ps_uniforms_vec4', [('DiffuseColor', 0), ('TextureEnabled', 16)])]
ATTRS = [('vs_v0', 0, 0), ('vs_v1', 3, 0), ('vs_v2', 2, 0)]
for name, shading in SHADING.items():
    shaders = [(True, VS, [], [0], ATTRS), (False, PS_RENDER % shading, [('ps_s0', 0, 'Texture')], [1], [])]
    write('Render/' + name + '.xnb', effect(RENDER_PARAMS, RENDER_CB, shaders, [('Technique1', [('Pass1', 0, 1)])]))
# The sprite batch effect is a plain pass-through of the sprite's texture and colour.
post('SpriteBatch.xnb', 'void main(){ gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor; }')
