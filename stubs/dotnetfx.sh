#!/bin/sh
# Stand-in for the .NET Framework 4 installer: records .NET 4 Full in the registry that setup reads
# (Mono's, under MONO_REGISTRY_PATH) and ends with 0.
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/net framework setup/ndp/v4/full"
mkdir -p "$key" && printf '<values>\n<value name="Install" type="int">1</value>\n</values>\n' > "$key/values.xml"
echo ".NET 4 stand-in: $*" >&2
exit 0
