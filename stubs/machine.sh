#!/bin/bash
# Lays out the stand-in Windows machine that setup runs on: Mono's registry (MONO_REGISTRY_PATH), the
# Windows Installer stand-in's registrations (MSI_STANDIN_REGISTRY), TEMP, and the product's
# cached-media folder under the common application data folder (Mono: /usr/share).
# Usage: machine.sh DIR [installed|older|legacy|none]   (prints the environment to export)
#   installed  this version of the product is installed (setup opens in maintenance)
#   older      an older 11.x is installed (minor upgrade)
#   legacy     a product under an older upgrade code is installed (refused)
set -euo pipefail
dir=$(mkdir -p "$1" && cd "$1" && pwd); state=${2:-installed}
kit=$(cd "$(dirname "$0")/.." && pwd)/out/media/SSR
version=$(sed -n 's:.*<FileVersion>\(.*\)</FileVersion>.*:\1:p' "$(dirname "$0")/../src/SSRSeqDlgs.csproj")
product='{5F5EF5EB-47BF-4717-A244-83EF3E63B335}'
cache="/usr/share/Alvovio/Alvovio System Recovery"
rm -rf "$dir/reg" "$dir/temp" "$cache" && mkdir -p "$dir/reg" "$dir/temp" && : > "$dir/products.txt"

# regval KEY NAME TYPE VALUE: one value under HKLM, in Mono's layout (a folder per key, lower-cased).
regval() {
  local key="$dir/reg/LocalMachine/$(echo "$1" | tr 'A-Z\\' 'a-z/')"
  mkdir -p "$key"
  [ -f "$key/values.xml" ] || echo '<values>' > "$key/values.xml"
  sed -i '/^<\/values>$/d' "$key/values.xml"
  printf '<value name="%s"\ntype="%s">%s</value>\n</values>\n' "$2" "$3" "$4" >> "$key/values.xml"
}
regval 'SYSTEM\CurrentControlSet\Services\MSDTC' Start int 2
regval 'SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full' Install int 1

installed() {  # installed VERSION
  printf 'product\t%s\t{D0BCC62F-0440-40DC-8189-62C9A2766D0D}\t%s\tAlvovio System Recovery\t\\Alvovio\\Alvovio System Recovery\\\t%s\tAgent,Console,GRO,Push,Browser,Gear,LiveUpdate\tAgent,Console,GRO,Push,Browser,Gear,LiveUpdate\n' \
    "$product" "$1" "$kit/SSRx64/Install/Media/Alvovio System Recovery.msi" >> "$dir/products.txt"
  local key='SOFTWARE\Alvovio\Alvovio System Recovery\11.0'
  regval "$key" InstallDir string '\Alvovio\Alvovio System Recovery\'
  for f in Agent Console GRO Push Browser Gear LiveUpdate; do regval "$key" "Feature$f" string Y; done
  regval 'SOFTWARE\Alvovio\Alvovio System Recovery' TelemetryStatus string TRUE
  regval 'SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SSR_ARP_NAME' DisplayName string 'Alvovio System Recovery'
  regval 'SOFTWARE\Classes\Installer\Products\BE5FE5F5FB7471742A4438FEE3363B53\SourceList' LastUsedSource expand "n;1;$kit\\SSRx64\\Install\\Media"
  mkdir -p "$cache/$product"
  printf '/DEST:\\Alvovio\\Alvovio System Recovery\\\n' > "$cache/$product/SSRInstParams.prm"
}
case $state in
  installed) installed "$version" ;;
  older) installed 11.0.1000.0 ;;
  legacy) printf 'product\t{7D7C3B52-1F0A-4E59-9A43-0C0F3E1B1A11}\t{04C96B06-4B6C-44A4-86AE-270D03AD2151}\t11.0.0.40899\tAlvovio System Recovery 2011\t\\Alvovio\\SR\\\t%s\tAgent\tAgent\n' \
    "$kit/SSRx64/Install/Media/Alvovio System Recovery.msi" >> "$dir/products.txt" ;;
esac
echo "export MONO_REGISTRY_PATH='$dir/reg' MSI_STANDIN_REGISTRY='$dir/products.txt' TEMP='$dir/temp' MONO_IOMAP=all"
