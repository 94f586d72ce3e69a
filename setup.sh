#!/usr/bin/env bash
# Installs what the build, the tests and a run need on Debian 12 (x64 or arm64); safe to run again.
set -euo pipefail
cd "$(dirname "$0")"

packages="xvfb xauth libgl1-mesa-dri libsdl2-2.0-0 libopenal-dev fonts-dejavu-core libfreetype6 ffmpeg libassimp5"
missing=""
for p in $packages; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi

# The content builder runs mgcb-ffprobe and mgcb-ffmpeg from PATH; Debian's ffmpeg does that work.
mkdir -p /usr/local/bin
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg

# Restoring brings MonoGame and the content builder task, which installs the dotnet-mgcb tool; the
# tool's bundled Assimp needs a newer glibc than Debian 12 has, so Debian's takes its place.
dotnet restore FinalProject.slnx
dotnet msbuild FinalProject/FinalProject.csproj -t:RestoreContentCompiler -v:q
arch=$(dpkg --print-architecture | sed 's/amd64/x64/')
assimp=$(ls /usr/lib/*-linux-gnu/libassimp.so.5 | head -n 1)
for tool in "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/monogame.content.builder.task/3.8.3/build/dotnet-tools/.store/dotnet-mgcb/*/dotnet-mgcb/*/tools/*/any/runtimes/linux-$arch/native; do
    [ -d "$tool" ] && ln -sf "$assimp" "$tool/libassimp.so"
done
