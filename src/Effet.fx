// The scene's effect (fx_5_0): textured, bump-lit shapes, their shadows, the light's depth pass and the text overlay.
float4x4 worldMatrix;
float4x4 viewMatrix;
float4x4 projectionMatrix;
float4x4 lightViewProj;
float3 scale;
float radius;
float4 centerPosition;
float4 lightPosition;
float alpha;
float bumpDensity;
float blurExtended;
float shadowDarkness;
float ambiValue;
float spotIntensy;

Texture2D colorTexture;
Texture2D normalTexture;
Texture2D shadowMap;
Texture2D g_textOverlay;

struct VS_INPUT
{
    float3 position : POSITION;
    float2 tex : TEXCOORD;
    float3 normal : NORMAL;
    float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
};

struct PS_INPUT
{
    float4 position : SV_POSITION;
    float2 tex : TEXCOORD0;
    float3 world : TEXCOORD1;
    float3 normal : NORMAL;
    float3 tangent : TANGENT;
    float3 binormal : BINORMAL;
};

float4 Texel(Texture2D map, float2 tex)
{
    uint width, height;
    map.GetDimensions(width, height);
    return map.Load(int3(frac(tex) * float2(width, height), 0));
}

PS_INPUT VS(VS_INPUT input)
{
    PS_INPUT output;
    float4 world = mul(float4(input.position, 1.0f), worldMatrix);
    output.position = mul(mul(world, viewMatrix), projectionMatrix);
    output.world = world.xyz;
    output.tex = input.tex;
    output.normal = mul(input.normal, (float3x3)worldMatrix);
    output.tangent = mul(input.tangent, (float3x3)worldMatrix);
    output.binormal = mul(input.binormal, (float3x3)worldMatrix);
    return output;
}

PS_INPUT VS_Screen(VS_INPUT input)
{
    PS_INPUT output = VS(input);
    output.position = float4(output.world, 1.0f);
    return output;
}

float4 PS(PS_INPUT input) : SV_Target
{
    float3 bump = Texel(normalTexture, input.tex).xyz * 2.0f - 1.0f;
    float3 normal = normalize(input.normal + bumpDensity * (bump.x * input.tangent + bump.y * input.binormal));
    float3 light = normalize(lightPosition.xyz - input.world);
    float4 color = Texel(colorTexture, input.tex);
    color.rgb *= saturate(ambiValue + spotIntensy * saturate(dot(normal, light)));
    color.a *= alpha;
    return color;
}

float4 PS_Circle(PS_INPUT input) : SV_Target
{
    clip(radius - distance(input.world.xy, centerPosition.xy));
    return PS(input);
}

float4 PS_Irregular(PS_INPUT input) : SV_Target
{
    float4 color = PS(input);
    clip(color.a - 0.01f);
    return color;
}

float4 PS_CircleShadow(PS_INPUT input) : SV_Target
{
    float edge = 1.0f - distance(input.world.xy, centerPosition.xy) / radius;
    clip(edge);
    return float4(0.0f, 0.0f, 0.0f, shadowDarkness * saturate(edge / max(blurExtended, 0.001f)));
}

float4 PS_RectangleShadow(PS_INPUT input) : SV_Target
{
    return float4(0.0f, 0.0f, 0.0f, shadowDarkness);
}

float4 PS_IrregularShadow(PS_INPUT input) : SV_Target
{
    return float4(0.0f, 0.0f, 0.0f, shadowDarkness * Texel(colorTexture, input.tex).a);
}

float4 VS_Light(VS_INPUT input) : SV_POSITION
{
    return mul(mul(float4(input.position, 1.0f), worldMatrix), lightViewProj);
}

float4 VS_Text(VS_INPUT input) : SV_POSITION
{
    return float4(input.position.xy, 0.0f, 1.0f);
}

float4 PS_Text(float4 position : SV_POSITION) : SV_Target
{
    return g_textOverlay.Load(int3(position.xy, 0));
}

technique11 Render
{
    pass drawRectangle
    {
        SetVertexShader(CompileShader(vs_5_0, VS()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS()));
    }
    pass drawCircle
    {
        SetVertexShader(CompileShader(vs_5_0, VS()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS_Circle()));
    }
    pass drawIrregularShape
    {
        SetVertexShader(CompileShader(vs_5_0, VS()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS_Irregular()));
    }
    pass drawIrregularShapeScreen
    {
        SetVertexShader(CompileShader(vs_5_0, VS_Screen()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS_Irregular()));
    }
}

technique11 RenderShadow
{
    pass drawCircleShadow
    {
        SetVertexShader(CompileShader(vs_5_0, VS()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS_CircleShadow()));
    }
    pass drawRectangleShadow
    {
        SetVertexShader(CompileShader(vs_5_0, VS()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS_RectangleShadow()));
    }
    pass drawIrregularShadow
    {
        SetVertexShader(CompileShader(vs_5_0, VS()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS_IrregularShadow()));
    }
}

technique11 ShadowMapRenderPassFrontFaces
{
    pass P0
    {
        SetVertexShader(CompileShader(vs_5_0, VS_Light()));
        SetGeometryShader(NULL);
        SetPixelShader(NULL);
    }
}

technique11 Text
{
    pass P0
    {
        SetVertexShader(CompileShader(vs_5_0, VS_Text()));
        SetGeometryShader(NULL);
        SetPixelShader(CompileShader(ps_5_0, PS_Text()));
    }
}
