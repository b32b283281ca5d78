#!/bin/sh
# Stand-in for SNFS's ConfigiScsiDrives and ConfigLANGatewayDrives: runs ConfigDrives.exe beside it.
exec mono "$(dirname "$0")/ConfigDrives.exe" "$@"
