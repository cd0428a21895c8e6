#!/usr/bin/env bash
# Installs the MongoDB stand-in (CongoDB from @push.rocks/smartmongo 2.2.0) into this folder.
set -e
cd "$(dirname "$0")"
[ -d node_modules ] || npm install --no-audit --no-fund
if [ ! -d smartmongo ]; then
  TGZ=$(npm pack @push.rocks/smartmongo@2.2.0 --silent | tail -n1)
  mkdir smartmongo && tar xzf "$TGZ" -C smartmongo --strip-components=1 && rm "$TGZ"
fi
