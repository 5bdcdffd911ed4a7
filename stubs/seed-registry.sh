#!/bin/sh
# STAND-IN for the Windows shell and the Ixnelix installer: seeds Mono's file registry for the
# current user ($HOME/.mono/registry/CurrentUser) with what Windows and the installer would hold:
#   the Favorites folder (Explorer's Shell Folders and User Shell Folders, value Favorites), and
#   the IE extension {313878ba-de21-4809-b84a-98bda902cda2} value Exec, the path of Ixnelix.exe.
# Usage: sh stubs/seed-registry.sh FAVORITES_FOLDER [FOLDER_OF_IXNELIX_EXE]
set -e
favs=$(mkdir -p "$1" && cd "$1" && pwd)
bin=$(cd "${2:-$(dirname "$0")/../bin}" && pwd)
reg="$HOME/.mono/registry/CurrentUser/software/microsoft"
value() { # key-folder name value
	mkdir -p "$reg/$1"
	printf '<values><value name="%s" type="string">%s</value></values>\n' "$2" "$3" > "$reg/$1/values.xml"
}
value "windows/currentversion/explorer/shell folders" Favorites "$favs"
value "windows/currentversion/explorer/user shell folders" Favorites "$favs"
value "internet explorer/extensions/{313878ba-de21-4809-b84a-98bda902cda2}" Exec "$bin/Ixnelix.exe"
echo "Favorites: $favs; client: $bin/Ixnelix.exe"
