#!/bin/bash
# Builds the plug-in, the setup host and the stand-ins, and lays out the kit in out/media/SSR:
#   out/media/SSR/SSRx64/Bin/        setup.exe, SSRSeqDlgs.dll, the msi.dll stand-in, Media/<package>
#   out/media/SSR/SSRx64/Install/Media/<package>   (where maintenance looks for the media)
#   out/media/SSR/DotNetFx/dotNetFx40_Full_x86_x64.exe   (the .NET 4 installer stand-in)
# With "test", it then runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
version=$(sed -n 's:.*<FileVersion>\(.*\)</FileVersion>.*:\1:p' src/SSRSeqDlgs.csproj)
kit=out/media/SSR
bin=$kit/SSRx64/Bin
rm -rf out/media && mkdir -p $bin/Media $kit/SSRx64/Install/Media $kit/DotNetFx
dotnet build src/SSRSeqDlgs.csproj -c Release -o $bin -nologo -v q
gcc -shared -fPIC -Wall -o $bin/libmsistandin.so stubs/msi/msi.c $(pkg-config --cflags --libs libmsi-1.0)
wixl -D Version=$version -o "$bin/Media/Alvovio System Recovery.msi" stubs/media/product.wxs
cp "$bin/Media/Alvovio System Recovery.msi" $kit/SSRx64/Install/Media/
install -m 755 stubs/dotnetfx.sh $kit/DotNetFx/dotNetFx40_Full_x86_x64.exe
if [ "${1:-}" = test ]; then
  MONO_IOMAP=all xvfb-run -a -s "-screen 0 1024x768x24" dotnet test tests/SSRSeqDlgs.Tests.csproj -nologo -v q
fi
