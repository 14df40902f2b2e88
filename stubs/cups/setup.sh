#!/usr/bin/env bash
# A printer on this machine for the print tools (007 part, 019 JL_StickerPrint) and their tests:
# Debian's CUPS with its PDF printer (cups-pdf) as queue "PDF". PrintDocument under Mono prints
# through CUPS, and every job becomes a PDF in /var/spool/cups-pdf/<user>/.
# Run as root after `apt-get update` (e.g. from .ci/run). Safe to run again.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
if ! command -v cupsd >/dev/null || [ ! -x /usr/lib/cups/backend/cups-pdf ]; then
  apt-get install -y -qq --no-install-recommends cups printer-driver-cups-pdf >/dev/null
fi
# One fixed folder per user for the PDFs (the default, ~/PDF, depends on the user's home).
sed -i 's|^Out .*|Out /var/spool/cups-pdf/${USER}|' /etc/cups/cups-pdf.conf
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
  cupsd
  for i in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
fi
lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -o printer-is-shared=false 2>/dev/null
lpadmin -d PDF
# A new media roll for the DS620/DS-RX1 stand-ins (stubs/DS620), which count the queue's jobs as
# prints used: forget the queue's old jobs.
cancel -a -x PDF
lpstat -p PDF
