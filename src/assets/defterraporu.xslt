<?xml version="1.0" encoding="utf-8"?>
<!-- Defter Raporu: its header fields and the values they carry, as a name/value table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="edefter-ortak.xslt"/>
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/">
    <html>
      <xsl:call-template name="head"><xsl:with-param name="title">Defter Raporu</xsl:with-param></xsl:call-template>
      <body>
        <xsl:call-template name="header"><xsl:with-param name="title">Defter Raporu</xsl:with-param></xsl:call-template>
        <xsl:call-template name="fields"/>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
