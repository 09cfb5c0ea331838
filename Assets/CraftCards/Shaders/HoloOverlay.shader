// Holographic overlay for UI images: the holo texture scrolled by _HoloOffset/_HoloTiling,
// tinted by the image colour, with scanlines and a rim light. HoloEffect drives the properties.
Shader "CraftCards/UI/HoloOverlay"
{
    Properties
    {
        [PerRendererData] _MainTex ("Sprite Texture", 2D) = "white" {}
        _Color ("Tint", Color) = (1,1,1,1)
        _HoloTex ("Holo Texture", 2D) = "white" {}
        _HoloOffset ("Holo Offset", Vector) = (0,0,0,0)
        _HoloTiling ("Holo Tiling", Vector) = (1,1,0,0)
        _Brightness ("Brightness", Float) = 1
        _Scanlines ("Scanline Density", Float) = 0
        _RimStrength ("Rim Strength", Float) = 0
    }

    SubShader
    {
        Tags { "Queue"="Transparent" "RenderType"="Transparent" "IgnoreProjector"="True" "CanUseSpriteAtlas"="True" }
        Cull Off
        ZWrite Off
        ZTest [unity_GUIZTestMode]
        Blend SrcAlpha One

        Pass
        {
            CGPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "UnityCG.cginc"

            struct appdata { float4 vertex : POSITION; float4 color : COLOR; float2 uv : TEXCOORD0; };
            struct v2f { float4 pos : SV_POSITION; fixed4 color : COLOR; float2 uv : TEXCOORD0; };

            sampler2D _MainTex;
            sampler2D _HoloTex;
            fixed4 _Color;
            float4 _HoloOffset;
            float4 _HoloTiling;
            float _Brightness;
            float _Scanlines;
            float _RimStrength;

            v2f vert (appdata v)
            {
                v2f o;
                o.pos = UnityObjectToClipPos(v.vertex);
                o.uv = v.uv;
                o.color = v.color * _Color;
                return o;
            }

            fixed4 frag (v2f i) : SV_Target
            {
                fixed4 mask = tex2D(_MainTex, i.uv);
                fixed4 holo = tex2D(_HoloTex, i.uv * _HoloTiling.xy + _HoloOffset.xy);
                float scan = _Scanlines > 0 ? 0.75 + 0.25 * sin(i.uv.y * _Scanlines * 6.2832) : 1;
                float2 edge = min(i.uv, 1 - i.uv);
                float rim = _RimStrength * (1 - saturate(min(edge.x, edge.y) * 8));
                fixed4 col = holo * i.color;
                col.rgb = col.rgb * _Brightness * scan + rim;
                col.a = i.color.a * mask.a;
                return col;
            }
            ENDCG
        }
    }
}
