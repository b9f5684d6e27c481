#!/usr/bin/env bash
# Stand-in for the handheld platform's file layout: the game reads /Application/Data/... and
# /Application/shaders/... and writes /Documents/SaveData.dat. Links /Application to the game's
# folder, creates /Documents, then runs the command given.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
ln -sfn "$top/src/Mivirel" /Application
mkdir -p /Documents
exec "$@"
