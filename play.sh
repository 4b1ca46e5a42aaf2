#!/usr/bin/env bash
# Starts the score server stand-in in the background, then the game's player with http_proxy pointed at it,
# and stops the server when the player ends. The player's options pass through; its commands come on standard input.
set -e
cd "$(dirname "$0")"
dotnet build player -v q -nologo > /dev/null
dotnet build stubs/ScoreServer -v q -nologo > /dev/null
dotnet stubs/ScoreServer/bin/Debug/net10.0/ScoreServer.dll --urls http://127.0.0.1:5080 > /dev/null 2>&1 &
server=$!
trap 'kill $server' EXIT
until (exec 3<> /dev/tcp/127.0.0.1/5080) 2> /dev/null; do sleep 0.2; done
http_proxy=http://127.0.0.1:5080 dotnet player/bin/Debug/net10.0/Player.dll "$@" 2> player.log
