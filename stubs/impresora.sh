#!/bin/bash
# Printer stand-in for GestionRemuneraciones: Debian's CUPS with its PDF printer (cups-pdf) as the default printer,
# so PrintDocument.Print() under Mono leaves a PDF in the printing user's ~/PDF (root: /root/PDF).
# Needs cups and printer-driver-cups-pdf (.ci/run installs them). Starts only what is missing; run as root.
set -euo pipefail
lpstat -r | grep -q "is running" || cupsd
for i in $(seq 30); do lpstat -r | grep -q "is running" && break; sleep 0.5; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E
lpstat -d | grep -q ": PDF$" || lpadmin -d PDF
echo "Impresora PDF predeterminada (CUPS); los PDF quedan en ~/PDF"
