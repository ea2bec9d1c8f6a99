#!/bin/sh
# Rebuilds src/Resources/font_fuv.bin and font0.png from the text in src/*.cs and src/Data (see FontGen.cs).
cd "$(dirname "$0")" && dotnet build -nologo -v q -c Release -o bin/out FontGen.csproj && mono bin/out/FontGen.exe ../..
